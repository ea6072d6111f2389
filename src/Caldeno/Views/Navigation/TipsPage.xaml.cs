/*
 * Shows the Tips tab with a new TipsViewModel; each time it appears, it logs a screen event,
 * clears the search flag and passes the appearance on to the view model.
 */
using Caldeno.ViewModels;
using Xamarin.Forms;

namespace Caldeno.Views.Navigation
{
    public partial class TipsPage : ContentPage
    {
        public TipsPage()
        {
            App.TabSelected = Models.Tabs.Tips;
            InitializeComponent();
            BindingContext = new TipsViewModel();
        }

        protected override void OnAppearing()
        {
            LanbeLia.Services.FacebookManager.Instance.LogEvent("Pantalla-Secretos");
            LanbeLia.Helpers.AppMobileSettings.IsSearch = false;
            // Set again here because the constructor runs once per page instance, while the page
            // can appear many times.
            App.TabSelected = Models.Tabs.Tips;
            base.OnAppearing();
            (BindingContext as TipsViewModel)?.OnAppearing();
        }
    }
}
