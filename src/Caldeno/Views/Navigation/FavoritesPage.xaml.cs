/*
 * Shows the favorites tab: each appearance clears the search flag, marks the tab selected,
 * refreshes its FavoritesViewModel and logs a screen event.
 */
using Xamarin.Forms;

namespace Caldeno.Views.Navigation
{
    public partial class FavoritesPage : ContentPage
    {
        public FavoritesPage ()
		{
			App.TabSelected = Models.Tabs.Favorites;
			InitializeComponent();

            BindingContext = new ViewModels.FavoritesViewModel();
		}

        protected override void OnAppearing()
        {
            LanbeLia.Helpers.AppMobileSettings.IsSearch = false;
            // Set again here because the constructor runs once per page, while the page can appear
            // many times.
            App.TabSelected = Models.Tabs.Favorites;
            base.OnAppearing();
            (BindingContext as ViewModels.FavoritesViewModel)?.OnAppearing();
            LanbeLia.Services.FacebookManager.Instance.LogEvent("Pantalla-TuTOP");
        }
    }
}
