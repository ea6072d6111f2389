/*
 * A content view whose layout is declared in its paired XAML markup; its constructor just loads
 * that markup.
 */
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using FFImageLoading.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using FFImageLoading.Transformations;
using FFImageLoading;
using FFImageLoading.Svg.Forms;
using DLToolkit.Forms.Controls;
namespace Caldeno.Views.Navigation.Templates
{
    public partial class TopListTemplate : ContentView
    {
        public TopListTemplate()
        {
            // Builds the XAML-declared child controls; named elements stay null until this runs,
            // so any added setup must come after it.
            InitializeComponent();

        }
    }
}
