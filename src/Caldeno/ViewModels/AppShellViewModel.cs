/*
 * Works out which menu is active from the current Shell route and forwards the flyout's logout
 * action. The route is inspected again on every read of CurrentMenu, so the stored value only
 * matters when no route keyword matches.
 */
using System;
using System.Windows.Input;
using Caldeno.Models;
using Caldeno.Views;
using Xamarin.Forms;

namespace Caldeno.ViewModels
{
    public class AppShellViewModel : BaseViewModel
    {
        #region Fields
        private ICommand _menuCommand;
        private Menus _currentMenu;
        #endregion

        #region Commands
        public AppShellViewModel()
        {

        }
        public ICommand MenuCommand => _menuCommand ?? (_menuCommand = new Command<string>(ExecuteMenuCommand));
        #endregion

        #region Property

        
        public Menus CurrentMenu
        {
            get
            {
                // The "home" test stands apart from the else-if chain below. A route containing
                // both "home" and, say, "tips" therefore ends up as Tips. When no keyword matches,
                // the last stored menu is returned unchanged.
                if (Shell.Current.CurrentState.Location.OriginalString.Contains("home"))
                    _currentMenu = Menus.Home;
                if (Shell.Current.CurrentState.Location.OriginalString.Contains("recipes"))
                    _currentMenu = Menus.Recipes;
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("tips"))
                    _currentMenu = Menus.Tips;
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("favorites"))
                    _currentMenu = Menus.Favorites;
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("profile"))
                    _currentMenu = Menus.Profile;
                else if (Shell.Current.CurrentState.Location.OriginalString.Contains("wizard"))
                    _currentMenu = Menus.Wizard;

                return _currentMenu;
            }
            set
            {
                if (SetProperty(ref _currentMenu, value))
                {
                    // This reads the getter back, which derives the menu from the route again, so
                    // App.MenuSelected follows the route rather than necessarily the assigned
                    // value.
                    App.MenuSelected = CurrentMenu;
                }
            }
        }

        #endregion

        /// <summary>
        /// Only the parameter "0" does anything: it closes the flyout before logging out. Other
        /// values are ignored.
        /// </summary>
        private void ExecuteMenuCommand(string obj)
        {
            if (obj == "0")
            {
                Shell.Current.FlyoutIsPresented = false;
                App.LogOut();
            }
        }
    }
}
