/*
 * Tracks the active tab and switches between tabs through Shell routes. The CurrentTab getter
 * works out the tab from the current Shell location. While AppMobileSettings.IsSearch is set, it
 * reports Search no matter what the location is. The setter stores the tab and copies it to
 * App.TabSelected. Tapping a tab may first pop the top page. It then goes to that tab's absolute
 * route, or, for search, remembers the previous tab and opens the search popup. OnCloseSearch
 * restores the remembered tab when the popup closes.
 */
using System;
using System.Collections.Generic;
using Caldeno.Models;
using Caldeno.Resx;
using Caldeno.Views.Navigation.Alerts;
using LanbeLia.Helpers;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using System.Linq;

namespace Caldeno.ViewModels
{
    public class TabBarViewModel : BaseViewModel
    {
        /// <summary>
        /// Keeps the last tab matched. The getter returns it unchanged when the location matches
        /// none of the route names.
        /// </summary>
        private Tabs _currentTab;

        Dictionary<Tabs, Page> _tabsDic = new Dictionary<Tabs, Page>();
        public TabBarViewModel()
        {
            TapOnTabIten = new Command<string>(ExecuteTapOnTabItenCommand);
            // Only the setter's stored value comes from App.TabSelected; the getter still prefers
            // the location when one of the names matches.
            CurrentTab = App.TabSelected;
        }

        public Command TapOnTabIten { get; }

        public Action ButtonEffect { get; set; }

        public bool IsGuest => AppMobileSettings.IsGuestUser;

        public Tabs CurrentTab
        {
            get
            {
                if (AppMobileSettings.IsSearch)
                    return Tabs.Search;

                // Checked in this order, and the first case-sensitive substring match wins. A
                // location containing both "home" and "search" gives Home.
                if (Shell.Current.CurrentState.Location.OriginalString.Contains("home"))
                {
                    _currentTab = Tabs.Home;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("recipes"))
                {
                    _currentTab = Tabs.Recipes;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("tips"))
                {
                    _currentTab = Tabs.Tips;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("favorites"))
                {
                    _currentTab = Tabs.Favorites;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("profile"))
                {
                    _currentTab = Tabs.Profile;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("suggest"))
                {
                    _currentTab = Tabs.Suggest;
                }
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("search"))
                {
                    _currentTab = Tabs.Search;
                }

                return _currentTab;
            }
            set
            {
                if (SetProperty(ref _currentTab, value))
                {
                    App.TabSelected = _currentTab;
                }
            }
        }


        /// <summary>
        /// Change TabBar option
        /// </summary>
        private async void ExecuteTapOnTabItenCommand(string option)
        {
            // Guests cannot switch to the favorites or profile tabs; those taps are ignored.
            if (IsGuest)
            {
                if (option == AppResources.TabIdFavs || option == AppResources.TabIdProfile)
                    return;
            }

            // Pops one page first unless the tab is Home or the tap is for search. The pop is not
            // awaited, and only exceptions thrown while starting it are caught here.
            if (CurrentTab != Tabs.Home && option != AppResources.TabIdSearch)
            {
                try
                {
                    Shell.Current.Navigation.PopAsync(false);
                }
                catch (Exception)
                {

                }
            }

            if (option == AppResources.TabIdHome)
            {
                // Navigates when the tab differs or the location lacks the route name. Re-tapping
                // Home while already on Home does nothing.
                if (CurrentTab != Tabs.Home || !Shell.Current.CurrentState.Location.OriginalString.Contains("home"))
                {
                    CurrentTab = Tabs.Home;
                    await Shell.Current.GoToAsync("//home");
                }
            }
            else if (option == AppResources.TabIdRecipes)
            {
                if (CurrentTab != Tabs.Recipes || !Shell.Current.CurrentState.Location.OriginalString.Contains("recipes"))
                {
                    CurrentTab = Tabs.Recipes;
                    await Shell.Current.GoToAsync("//recipes");
                }
            }
            else if (option == AppResources.TabIdTips)
            {
                if (CurrentTab != Tabs.Tips || !Shell.Current.CurrentState.Location.OriginalString.Contains("tips"))
                {
                    CurrentTab = Tabs.Tips;
                    await Shell.Current.GoToAsync("//tips");
                }
            }
            else if (option == AppResources.TabIdFavs)
            {
                if (CurrentTab != Tabs.Favorites || !Shell.Current.CurrentState.Location.OriginalString.Contains("favorites"))
                {
                    CurrentTab = Tabs.Favorites;
                    await Shell.Current.GoToAsync("//favorites");
                }
            }
            else if (option == AppResources.TabIdProfile)
            {
                if (CurrentTab != Tabs.Profile || !Shell.Current.CurrentState.Location.OriginalString.Contains("profile"))
                {
                    CurrentTab = Tabs.Profile;
                    await Shell.Current.GoToAsync("//profile");
                }
            }
            else if (option == AppResources.TabIdSuggest)
            {
                // The effect runs on every suggest tap, even when the suggest tab is already
                // shown.
                ButtonEffect?.Invoke();

                if (CurrentTab != Tabs.Suggest || !Shell.Current.CurrentState.Location.OriginalString.Contains("suggest"))
                {
                    CurrentTab = Tabs.Suggest;
                    await Shell.Current.GoToAsync("//suggest");
                }
            }
            else if (option == AppResources.TabIdSearch)
            {
                // Opens search unless the tab is already Search and a SearchPopupPage is on the
                // navigation stack.
                if (CurrentTab != Tabs.Search || !Shell.Current.Navigation.NavigationStack.Any(p => p is SearchPopupPage))
                {
                    // Saved before IsSearch is set, because after that the getter would report
                    // Search instead of the real previous tab.
                    App.PrevTabSelected = CurrentTab;
                    AppMobileSettings.IsSearch = true;
                    CurrentTab = Tabs.Search;
                    await Shell.Current.Navigation.PushPopupAsync(new SearchPopupPage(OnCloseSearch));
                }
            }
        }

        /// <summary>
        /// Restores the tab saved before search. The getter keeps reporting Search until
        /// AppMobileSettings.IsSearch is cleared.
        /// </summary>
        void OnCloseSearch()
        {
            CurrentTab = App.PrevTabSelected;
        }
    }
}
