/*
 * Shows a search popup whose view model receives the close callback. Appearing and disappearing
 * are passed on to that view model, and the search entry gets focus when the popup shows.
 * Background taps and entry completion run the view model's search or close commands.
 */
using Caldeno.ViewModels;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Alerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchPopupPage : PopupPage
    {
        public SearchPopupPage(Action onCloseSearch)
        {
            InitializeComponent();
            // The page never calls the callback itself; only the view model holds it.
            BindingContext = new SearchPopupViewModel(onCloseSearch);
            this.Focused += SearchPopupPage_Focused;
        }

        void SearchPopupPage_Focused(object sender, FocusEventArgs e)
        {
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as SearchPopupViewModel).OnAppearing();
            // Runs after the view model's OnAppearing, so the entry gets focus on every
            // appearance, not only the first.
            this.searchText.Focus();
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as SearchPopupViewModel).OnDisappearing();
        }

        void Entry_Focused(System.Object sender, Xamarin.Forms.FocusEventArgs e)
        {
        }

        void PopupPage_BackgroundClicked(System.Object sender, System.EventArgs e)
        {

            // A background tap with empty or whitespace text, such as "  ", closes the popup; any
            // other text runs a search rather than being discarded.
            if (string.IsNullOrWhiteSpace(searchText.Text))
            {
                (BindingContext as SearchPopupViewModel)?.OnCloseCommand?.Execute(null);
            }
            else
            {
                (BindingContext as SearchPopupViewModel)?.OnSearchCommand?.Execute(null);
            }

        }

        /// <summary>
        /// Pressing return always searches, without the empty-text check the background tap uses.
        /// </summary>
        void Entry_Completed(System.Object sender, System.EventArgs e)
        {
            (BindingContext as SearchPopupViewModel)?.OnSearchCommand?.Execute(null);
        }

    }
}
