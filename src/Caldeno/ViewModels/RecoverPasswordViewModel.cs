/*
 * Drives the forgotten-password screen. It holds the email the user types, sends a reset email
 * through AuthFirebaseManager and reports the outcome in alerts. The recover command checks
 * connectivity first, then validates the email, then sends it. The back command pops the current
 * page.
 */
using Caldeno.Helpers;
using Caldeno.Resx;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using LanbeLia.Services;
using LanbeLia.Helpers;

namespace Caldeno.ViewModels
{
    public class RecoverPasswordViewModel : BaseViewModel
    {
        private string _email = "";

        public RecoverPasswordViewModel()
        {
            OnReturnToLoginCommand = new Command(ExecuteReturnToLogin);
            OnRecoverPasswordCommand = new Command(ExecuteRecoverPassword);
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public Command OnReturnToLoginCommand { get; }
        public Command OnRecoverPasswordCommand { get; }

        async void ExecuteReturnToLogin(object obj)
        {
            await Shell.Current.Navigation.PopAsync(true);
        }

        /// <summary>
        /// Returns false after showing an alert, first for a blank or whitespace-only email and
        /// then, with ValidateEmail's own message, for a malformed one. The argument is not read;
        /// the only caller passes null.
        /// </summary>
        async Task<bool> CanExecuteRecoverPassword(object arg)
        {
            if ( string.IsNullOrWhiteSpace(Email) )
            {
                await AlertManager.ShowAlert(AppResources.RestorePasswordTitle, AppResources.MissEmailMessage, AppResources.CloseTitle, AlertManager.AlertType.LongTitle);
                return false;
            }

            if ( !Email.ValidateEmail(out string message) )
            {
                await AlertManager.ShowAlert(AppResources.RestorePasswordTitle, message, AppResources.CloseTitle, AlertManager.AlertType.LongTitle);
                return false;
            }

            return true;
        }

        async void ExecuteRecoverPassword(object obj)
        {
            if ( !App.IsInternetAvailable )
            {
                await AlertManager.NoInternetAlertAsync();
                return;
            }

            if ( await CanExecuteRecoverPassword(null) )
            {
                // IsBusy is cleared in both branches before the alert is awaited. The busy state
                // therefore ends as soon as the send call returns and is not held while the user
                // reads the result.
                IsBusy = true;
                if ( await AuthFirebaseManager.Instance.SendResetPasswordAsync(Email) )
                {
                    IsBusy = false;
                    await AlertManager.ShowAlert(AppResources.CheckEmailAlertTitle, AppResources.CheckEmailMessage, AppResources.StringOK, AlertManager.AlertType.Standard, true);
                }
                else
                {
                    IsBusy = false;
                    await AlertManager.ShowAlert(AppResources.RestorePasswordTitle, AppResources.ErrorOnSendRecoverPasswordEmailMessage, AppResources.CloseTitle);
                }
            }
        }
    }
}
