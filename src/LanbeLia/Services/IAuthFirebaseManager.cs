/*
 * Contract for Firebase authentication: read-only properties describing the signed-in user,
 * sign-in dispatched by a FirebaseSignInMethod with one or two string parameters, profile updates,
 * password reset and password change. Reauthentication and password update come in both callback
 * and async forms; the async forms return a tuple of a success flag and error text, as the reset
 * verification and confirmation calls do. Logout exists in synchronous and async forms.
 */
using Caldeno.Models;
using LanbeLia.Models;
using System;
using System.Threading.Tasks;

namespace LanbeLia.Services
{
    public interface IAuthFirebaseManager
    {
        bool HasCurrentUser { get; }
        string CurrentUserId { get; }
        string CurrentUserEmail { get; }
        string CurrentUserDisplayname { get; }
        string CurrentUserPhotoUrl { get; }
        string CurrentUserPhonenumber { get; }

        Task<string> GetCurrentUserIdToken();
        Task<bool> LogOutAsync();
        Task<FirebaseLoginResponse> SignInAsync(FirebaseSignInMethod type, string param1, string param2 = null);
        /// <summary>
        /// Every parameter but the last is an optional string, so callers should pass them by name
        /// to avoid shifting a value into the wrong field.
        /// </summary>
        Task<bool> UpdateCurrentUserInformationAsync(string displayName = "", string photoUrl = "", string name = "", string fatherlastname = "", string motherlastname = "", string email = "", string phonenumber = "", string gender = "", string birthdate = "", string mytastes = "", string canchangebirthdate = "", bool ignoreEmptyAndNulls = false);
        CaldeNoFirebaseUser GetCurrentUser();
        Task<bool> SendResetPasswordAsync(string email);
        Task<(bool passed, string error)> VerifyResetPasswordAsync(string code);
        Task<(bool passed, string error)> ConfirmResetPasswordAsync(string code, string newPassword);
        bool LogOut();
        void ReauthenticateUser(string email, string password, Action<bool, string> completion);
        void UpdatePassword(string newPassword, Action<bool, string> completion);
        Task<(bool result, string error)> ReauthenticateUserAsync(string email, string password);
        Task<(bool result, string error)> UpdatePasswordAsync(string newPassword);
    }
}
