/*
 * Drives the change-password screen: three password fields, a show/hide toggle for each, and a
 * command that validates the input and then changes the password through the Firebase auth
 * manager. The change runs as a chain of callbacks. The command reauthenticates the current user
 * with the entered current password, ReauthenticateCompletion calls UpdatePassword only when that
 * succeeds, and ChangePasswordCompletion reports the outcome. Every failure ends in an alert, and
 * the fields are not cleared on any path.
 */
using System;
using System.Runtime.CompilerServices;
using Caldeno.Helpers;
using Xamarin.Forms;
using Caldeno.Views;
using LanbeLia.Services;

namespace Caldeno.ViewModels
{
    public class ChangePasswordViewModel : BaseViewModel
    {
        #region Fields

        /// <summary>
        /// All three flags start false; each show/hide command simply negates its own flag.
        /// </summary>
        private bool _isShowCurrentPassword = false;
        private bool _isShowNewPassword = false;
        private bool _isShowConfirmNewPassword = false;
        private string _currentPassword = "";
        private string _newPassword = "";
        private string _confirmNewPassword = "";

        #endregion


        #region Command

        public ChangePasswordViewModel()
        {
            OnChangePasswordCommand = new Command(ExecuteChangePasswordCommand);
            OnShowHideCurrentPasswordCommand = new Command(ExecuteShowHideCurrentPasswordCommand);
            OnShowHideNewPasswordCommand = new Command(ExecuteShowHideNewPasswordCommand);
            OnShowHideConfirmNewPasswordCommand = new Command(ExecuteShowHideConfirmNewPasswordCommand);
    
        }
        #endregion

        #region Property
        public string CurrentPassword
        {
            get => _currentPassword;
            set => SetProperty(ref _currentPassword, value);
        }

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

        public bool IsShowCurrentPassword
        {
            get => _isShowCurrentPassword;
            set => SetProperty(ref _isShowCurrentPassword, value);
        }

        public bool IsShowNewPassword
        {
            get => _isShowNewPassword;
            set => SetProperty(ref _isShowNewPassword, value);
        }

        public bool IsShowConfirmNewPassword
        {
            get => _isShowConfirmNewPassword;
            set => SetProperty(ref _isShowConfirmNewPassword, value);
        }
        public Command OnChangePasswordCommand { get; }
        public Command OnShowHideCurrentPasswordCommand { get; }
        public Command OnShowHideNewPasswordCommand { get; }
        public Command OnShowHideConfirmNewPasswordCommand { get; }

        #endregion


        #region ExecuteCommands

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure with one alert. Each field
        /// must be non-blank, then the new password must pass Helper.ValidatePassword, whose
        /// message is shown as is, and only then must it equal the confirmation. For example, a
        /// blank confirmation is reported before a weak new password.
        /// </summary>
        private async void ExecuteChangePasswordCommand(object obj)
        {
            if (String.IsNullOrWhiteSpace(CurrentPassword))
            {
                await AlertManager.ShowAlert("Cambiar contraseña", "Te falta capturar tu constraseña actual", "Ok", AlertManager.AlertType.Standard);
                return;
            }

            if (String.IsNullOrWhiteSpace(NewPassword))
            {
                await AlertManager.ShowAlert("Cambiar contraseña", "Te falta capturar tu nueva constraseña", "Ok", AlertManager.AlertType.Standard);
                return;
            }

            if (String.IsNullOrWhiteSpace(ConfirmNewPassword))
            {
                await AlertManager.ShowAlert("Cambiar contraseña", "Te falta capturar la confirmación de la nueva constraseña", "Ok", AlertManager.AlertType.Standard);
                return;
            }

            if (!Helper.ValidatePassword(NewPassword, "Nueva contraseña", out string messageResponse))
            {
                await AlertManager.ShowAlert("Cambiar contraseña", messageResponse, "Ok", AlertManager.AlertType.Standard);
                return;
            }

            if (NewPassword != ConfirmNewPassword)
            {
                await AlertManager.ShowAlert("Cambiar contraseña", "La nueva contraseña y la confirmación de la contraseña deben coincidir", "Ok", AlertManager.AlertType.Standard);
                     return;
            }

            // Nothing is awaited here; the flow continues in ReauthenticateCompletion when the
            // auth manager calls back. The email comes from the manager, so the user types only
            // the password.
            AuthFirebaseManager.Instance.ReauthenticateUser(AuthFirebaseManager.Instance.CurrentUserEmail, CurrentPassword, ReauthenticateCompletion);
        }

        /// <summary>
        /// On failure, the manager's error message is shown when it has text, and a generic message
        /// otherwise. NewPassword is read at callback time, so an edit made during reauthentication
        /// is the value that gets sent.
        /// </summary>
        private async void ReauthenticateCompletion(bool success, string errorMessage)
       {
            if (success)
            {
               AuthFirebaseManager.Instance.UpdatePassword(NewPassword, ChangePasswordCompletion);
            }
            else if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                await AlertManager.ShowAlert("Cambio de contraseña", errorMessage, "Ok", AlertManager.AlertType.Standard);
            }
            else
            {
                await AlertManager.ShowAlert("Cambio de contraseña", "Lo sentimos, no se pudo hacer el cambio de contraseña", "Ok", AlertManager.AlertType.Standard);
            }
        }

        /// <summary>
        /// Reports the outcome the same three ways as reauthentication. Success only shows a
        /// confirmation alert, leaving the page open and the fields filled.
        /// </summary>
        private async void ChangePasswordCompletion(bool success, string errorMessage)
        {
            if (success)
            {
                await AlertManager.ShowAlert("Cambio de contraseña", "El cambio de contraseña fue exitoso", "Ok", AlertManager.AlertType.Standard);
            }
            else if (!string.IsNullOrWhiteSpace(errorMessage))
            {
               await AlertManager.ShowAlert("Cambio de contraseña", errorMessage, "Ok", AlertManager.AlertType.Standard);
            }
            else
            {
                await AlertManager.ShowAlert("Cambio de contraseña", "Lo sentimos, no se pudo hacer el cambio de contraseña", "Ok", AlertManager.AlertType.Standard);
            }
        }

        private void ExecuteShowHideCurrentPasswordCommand(object obj)
        {
            IsShowCurrentPassword = !IsShowCurrentPassword;
        }

        private void ExecuteShowHideNewPasswordCommand(object obj)
        {
            IsShowNewPassword = !IsShowNewPassword;
        }

        private void ExecuteShowHideConfirmNewPasswordCommand(object obj)
        {
            IsShowConfirmNewPassword = !IsShowConfirmNewPassword;
        }

        #endregion
    }
}
