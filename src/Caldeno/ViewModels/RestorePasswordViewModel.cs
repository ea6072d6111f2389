/*
 * Backs the screen where the user sets a new password after a reset request. The restore command
 * validates the two entries locally and checks connectivity. It then verifies the stored reset
 * code and, if the code is accepted, confirms the reset with the new password through
 * AuthFirebaseManager, showing an alert for each outcome. Commands are created lazily on first
 * read and then reused.
 */
using Caldeno.Resx;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using LanbeLia.Services;
using Caldeno.Helpers;
using LanbeLia.Helpers;

namespace Caldeno.ViewModels
{
    public class RestorePasswordViewModel : BaseViewModel
    {
        #region Fields
        private Command _onShowNewPasswordCommand;
        private Command _onShowConfirmNewPasswordCommand;
        private Command _onRestorePasswordCommand;
        private string _newPassword = "";
        private string _confirmNewPassword = "";
        private bool _hideNewPassword = true;
        private bool _hideConfirmNewPassword = true;
        #endregion

        #region Constructor
        public RestorePasswordViewModel()
        {
        }
        #endregion

        #region Properties
        public string NewPassword
        {
            get => _newPassword;
            set => SetProperty(ref _newPassword, value);
        }
        public string ConfirmNewPassword
        {
            get => _confirmNewPassword;
            set => SetProperty(ref _confirmNewPassword, value);
        }
        public bool HideNewPassword
        {
            get => _hideNewPassword;
            set => SetProperty(ref _hideNewPassword, value);
        }
        public bool HideConfirmNewPassword
        {
            get => _hideConfirmNewPassword;
            set => SetProperty(ref _hideConfirmNewPassword, value);
        }
        #endregion

        #region Commands
        /// <summary>
        /// The ?? assignment builds the command on the first get and returns that same instance
        /// afterwards. The two other command properties follow the same pattern.
        /// </summary>
        public Command OnShowNewPasswordCommand => _onShowNewPasswordCommand
                                                    ?? (_onShowNewPasswordCommand = new Command(ExecuteShowNewPassword));

        void ExecuteShowNewPassword(object obj)
        {
            HideNewPassword = !HideNewPassword;
        }

        public Command OnShowConfirmNewPasswordCommand => _onShowConfirmNewPasswordCommand
                                                    ?? (_onShowConfirmNewPasswordCommand = new Command(ExecuteShowConfirmNewPassword));

        void ExecuteShowConfirmNewPassword(object obj)
        {
            HideConfirmNewPassword = !HideConfirmNewPassword;
        }


        public Command OnRestorePasswordCommand => _onRestorePasswordCommand
                                                    ?? (_onRestorePasswordCommand = new Command(ExecuteRestorePassword));

        /// <summary>
        /// Unlike the recover and register screens, local validation runs before the connectivity
        /// check. An offline user with a mismatched pair therefore sees the mismatch alert first.
        /// </summary>
        async void ExecuteRestorePassword(object obj)
        {
            if ( await ValidPassword() )
            {
                if ( !App.IsInternetAvailable )
                {
                    await AlertManager.NoInternetAlertAsync();
                    return;
                }
                IsBusy = true;
                // Holds the busy state for one second before any network call is made.
                await Task.Delay(TimeSpan.FromSeconds(1));

                try
                {
                    // Both calls use the code held in AppMobileSettings.ResetPassordCode. Item1 is
                    // the verification result and Item2 the message shown when it fails. IsBusy is
                    // cleared right after verification, so the confirm call below runs without the
                    // busy state.
                    var result = await AuthFirebaseManager.Instance.VerifyResetPasswordAsync(AppMobileSettings.ResetPassordCode);
                    IsBusy = false;
                    if ( result.Item1 )
                    {
                        var (success, message) = await AuthFirebaseManager.Instance.ConfirmResetPasswordAsync(AppMobileSettings.ResetPassordCode, NewPassword);

                        if ( success )
                        {
                            await AlertManager.ShowAlert(AppResources.RecoverPasswordAlertTitle, AppResources.RecoverPasswodMessage, AppResources.SignInTitle, closeCallPage: true);
                        }
                        else
                        {
                            await AlertManager.ShowAlert(AppResources.RecoverPasswordAlertTitle, message, AppResources.StringOK);
                        }
                    }
                    else
                    {
                        await AlertManager.ShowAlert(AppResources.RecoverPasswordAlertTitle, result.Item2, AppResources.StringOK);
                    }
                }
                catch (Exception ex)
                {
                    // An exception from either call, or from the alerts inside the try, lands
                    // here. IsBusy is cleared again and the exception's message is shown as it is.
                    IsBusy = false;
                    await AlertManager.ShowAlert(AppResources.RecoverPasswordAlertTitle, ex.Message, AppResources.StringOK);
                }
            }
        }

        /// <summary>
        /// Checks the rule first, passing AppResources.NewPasswordString to ValidatePassword and
        /// showing its message on failure. It then compares the two entries exactly, so a
        /// difference in case counts as a mismatch.
        /// </summary>
        async Task<bool> ValidPassword()
        {
            if ( !NewPassword.ValidatePassword(AppResources.NewPasswordString, out string message) )
            {
                await AlertManager.ShowAlert(AppResources.RestorePasswordTitle, message, AppResources.CloseTitle, AlertManager.AlertType.LongTitle);
                return false;
            }

            if ( NewPassword != ConfirmNewPassword )
            {
                await AlertManager.ShowAlert(AppResources.RestorePasswordTitle, AppResources.NewPasswordAndConfirmPasswordMustCoincideMessage, AppResources.CloseTitle, AlertManager.AlertType.LongTitle);
                return false;
            }
            return true;
        }

        #endregion

    }
}
