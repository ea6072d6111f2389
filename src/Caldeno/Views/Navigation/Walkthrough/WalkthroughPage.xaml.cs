/*
 * Xamarin.Forms page that binds a fresh WalkthroughViewModel when constructed and clears the
 * AppMobileSettings.OpenWalkthrough flag each time it appears.
 */
using LanbeLia.Helpers;
using Caldeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Walkthrough
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkthroughPage : ContentPage
    {
        public WalkthroughPage()
        {
            InitializeComponent();

            // Set after InitializeComponent, so the XAML-built controls are in place when their
            // bindings resolve.
            BindingContext = new WalkthroughViewModel();
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            AppMobileSettings.OpenWalkthrough = false;
        }
    }
}
