/*
 * Xamarin.Forms page whose layout is compiled from its paired XAML at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomeStarterPage : ContentPage
    {
        public WelcomeStarterPage()
        {
            // Creates the XAML-declared controls; named elements are null before this runs.
            InitializeComponent();
        }
    }
}
