/*
 * Code-behind for a compiled-XAML page whose constructor only loads the markup-defined controls
 * through InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Alerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddCommentMessagePopupPage : ContentPage
    {
        public AddCommentMessagePopupPage()
        {
            InitializeComponent();
        }
    }
}
