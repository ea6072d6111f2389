/*
 * Shows recipe search results through a view model built from the search text and optional close
 * callback, and logs an analytics event when shown.
 */
using System;
using Caldeno.ViewModels;
using LanbeLia.Services;
using Xamarin.Forms;

namespace Caldeno.Views.Navigation
{
    public partial class SearchResultRecipesPage : ContentPage
    {
        public SearchResultRecipesPage(string searchText, Action onCloseSearch = null)
        {
            InitializeComponent();
            BindingContext = new SearchResultRecipesViewModel(searchText, onCloseSearch);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Logged on every appearance, not only the first.
            FacebookManager.Instance.LogEvent("Pantalla-ResultadosBusqueda");
        }
    }
}
