/*
 * Backs the settings screen. Two flags control the header buttons. The commands open the terms,
 * privacy and walkthrough pages on the Shell navigation stack, or log the user out through App.
 */
using System;
using Caldeno.Resx;
using Caldeno.Views.Navigation;
using LanbeLia.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Caldeno.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        #region fields
        
        bool _hasBackButton;
        bool _hasMenuButton = true;
        #endregion
        public SettingsViewModel(bool hasMenuButton, bool hasBackButton)
        {
            // Overwrites the true default of _hasMenuButton with the caller's choice.
            HasMenuButton = hasMenuButton;
            HasBackButon = hasBackButton;

            OnLogOutCommand = new Command(ExecuteLogoutCommand);
            OnTermsAndConditionsCommand = new Command(ExecuteTermsAndConditionsCommand);
            OnNoticeOfPrivacyCommand = new Command(ExecuteNoticeOfPrivacyCommand);
            TapOnTutorialCommand = new Command(ExecuteTapOnTutorialCommand);
        }
        #region Properties
        /// <summary>
        /// Pixel width divided by density gives device-independent units. For example, 1080 px at
        /// density 3 gives 360, minus 40 is 320.
        /// </summary>
        public double WidthLine => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density - 40;
        /// <summary>
        /// Reads the guest flag on each get but raises no change, so the text shown is whatever was
        /// current when it was bound.
        /// </summary>
        public string ButtonText => AppMobileSettings.IsGuestUser ? AppResources.LogoutGuestUser : AppResources.LogOutTitle;
        public bool HasMenuButton
        {
            get => _hasMenuButton;
            set => SetProperty(ref _hasMenuButton, value);
        }
        public bool HasBackButon
        {
            get => _hasBackButton;
            set => SetProperty(ref _hasBackButton, value);
        }
        #endregion

        #region Commands
        public Command OnLogOutCommand { get; }
        public Command OnTermsAndConditionsCommand { get; }
        public Command OnNoticeOfPrivacyCommand { get; }
        public Command TapOnTutorialCommand { get; }

        #endregion
        #region Methods
        async void ExecuteTermsAndConditionsCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new TermsPage(ContentPageType.TermsAndCOnditions));
        }

        async void ExecuteNoticeOfPrivacyCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new TermsPage(ContentPageType.PrivacyPolicy));
        }

        void ExecuteLogoutCommand(object obj)
        {
            App.LogOut();
        }

        async void ExecuteTapOnTutorialCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new Views.Navigation.Walkthrough.WalkthroughPage());
        }
        #endregion
    }
}
