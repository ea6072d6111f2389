/*
 * Backs a navigation bar: four flags tell the view which buttons to show, and four lazily created
 * commands run when those buttons are tapped. The menu command opens the Shell flyout. The back
 * command pops the current Shell navigation stack. The notifications command pushes a popup page
 * through the Rg.Plugins.Popup navigation extension, and the search command does nothing. Only the
 * menu flag starts true; the back, notifications and search flags start false until something sets
 * them.
 */
using System;
using Caldeno.Views;
using Caldeno.Views.Navigation.Alerts;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Caldeno.ViewModels
{
	public class NavigationBarViewModel : BaseViewModel
    {
		#region Private properties
		private System.Windows.Input.ICommand _onMenuCommand;
        private System.Windows.Input.ICommand _onBackCommand;
        private System.Windows.Input.ICommand _onNotificationsCommand;
        private System.Windows.Input.ICommand _onSearchCommand;
        private bool _hasBackButton;
        private bool _hasNotifiationsButton;
        private bool _hasSearchButton;
        /// <summary>
        /// The menu button is the only one shown by default; the other three flags keep the bool
        /// default of false.
        /// </summary>
        private bool _hasMenuButton = true;
		#endregion
		#region Constructor
		public NavigationBarViewModel()
        {
            
        }
		#endregion
		#region Properties

		/// <summary>
		/// Each flag setter goes through SetProperty, so bindings on the button's visibility
		/// refresh when the flag is set.
		/// </summary>
		public bool HasMenuButton { 
            get{
                return _hasMenuButton;      
            }
            set{
                SetProperty(ref _hasMenuButton, value);
            }
        }
		
        public bool HasBackButton
        {
            get
            {
                return _hasBackButton;
            }
            set
            {
                SetProperty(ref _hasBackButton, value);
            }
        }
		public bool HasNotificationsButton
        {
            get
            {
                return _hasNotifiationsButton;
            }
            set
            {
                SetProperty(ref _hasNotifiationsButton, value);
            }
        }
        public bool HasSearchButton
        {
            get
            {
                return _hasSearchButton;
            }
            set
            {
                SetProperty(ref _hasSearchButton, value);
            }
        }
        
		public System.Windows.Input.ICommand OnMenuCommand
        {
            get
            {
                // The command is created on the first read and cached in the field, so every later
                // read and every binding gets the same instance.
                return _onMenuCommand ??
                (_onMenuCommand= new Command(ExecuteMenuCommand));
            }
        }
        public System.Windows.Input.ICommand OnBackCommand
        {
            get
            {
                return _onBackCommand ??
                (_onBackCommand = new Command(ExecuteBackCommand));
            }
        }
		public System.Windows.Input.ICommand OnNotificationCommand
        {
            get
            {
                return _onNotificationsCommand ??
                (_onNotificationsCommand = new Command(ExecuteNotificationsCommand));
            }
        }
        public System.Windows.Input.ICommand OnSearchCommand
        {
            get
            {
                return _onSearchCommand ??
                (_onSearchCommand = new Command(ExecuteSearchCommand));
            }
        }
		#endregion
		#region Methods

		/// <summary>
		/// The notifications button opens the notifications popup; the search button binds to a
		/// command that does nothing when tapped.
		/// </summary>
		async void ExecuteNotificationsCommand(object obj)
        {
            // The method is async void, so the command returns to the caller before the push
            // completes.
            await Shell.Current.Navigation.PushPopupAsync(new NotifiationsPopupPage());
        }
        void ExecuteSearchCommand (object obj)
        {
        }

        void ExecuteMenuCommand(object obj)
        {
            // Setting FlyoutIsPresented on the current Shell slides the flyout menu open; nothing
            // here closes it again.
            Shell.Current.FlyoutIsPresented = true;
        }
        async void ExecuteBackCommand(object obj)
        {
            // Removes the top page from the current Shell navigation stack; as async void, the
            // caller does not wait for the pop.
            await Shell.Current.Navigation.PopAsync();
        }
		#endregion
	}
}
