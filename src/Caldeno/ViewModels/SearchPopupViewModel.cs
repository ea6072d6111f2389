/*
 * Backs the search popup. It marks search as the selected tab, keeps the query text and a bottom
 * margin that clears the tab bar, and on close or search pops the popup and runs the caller's
 * OnCloseSearch callback. A non-blank query also opens the recipe results page, which receives the
 * same callback. AppMobileSettings.IsSearch is set true on appearing and false on disappearing or
 * close.
 */
using System;
using Caldeno.Models;
using LanbeLia.Helpers;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Caldeno.ViewModels
{
    public class SearchPopupViewModel : BaseViewModel
    {
        private Action OnCloseSearch;
        private string _text = "";
        private Thickness _margin;


        public SearchPopupViewModel(Action onCloseSearch)
        {
            OnCloseSearch = onCloseSearch;
            App.TabSelected = Tabs.Search;
            this.OnCloseCommand = new Command(this.ExecuteCloseCommand);
            this.OnSearchCommand = new Command(this.ExecuteSearchCommand);
            // The resource must exist and hold a boxed double, or the cast throws. With a tab bar
            // height of 50, the bottom margin is 55, which keeps the popup 5 units above the tab
            // bar.
            double num = (double)Application.Current.Resources["TabBarHeight"];
            Margin = new Thickness(16.0, 0.0, 16.0, num + 5.0);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            LanbeLia.Helpers.AppMobileSettings.IsSearch = true;
            App.TabSelected = Models.Tabs.Search;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            LanbeLia.Helpers.AppMobileSettings.IsSearch = false;
            OnCloseSearch?.Invoke();
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if ( _text == value ) return;
                _text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public Thickness Margin
        {
            get
            {
                return this._margin;
            }
            set
            {
                if ( !(_margin != value) ) return;
                this._margin = value;
                OnPropertyChanged(nameof(Margin));
            }
        }


        public Command OnCloseCommand { get; }
        public Command OnSearchCommand { get; }

        async void ExecuteCloseCommand(object obj)
        {
            LanbeLia.Helpers.AppMobileSettings.IsSearch = false;
            await Shell.Current.Navigation.PopPopupAsync(true);
            OnCloseSearch?.Invoke();
        }

        async void ExecuteSearchCommand(object obj)
        {
            // A blank or whitespace-only query leaves the popup open and does nothing.
            if ( string.IsNullOrWhiteSpace(Text) )
                return;

            await Shell.Current.Navigation.PopPopupAsync(true);
            await Shell.Current.Navigation.PushAsync(new Views.Navigation.SearchResultRecipesPage(Text, OnCloseSearch), animated: false);
            OnCloseSearch?.Invoke();

        }
    }
}
