/*
 * Google contract whose login and logout results arrive via callbacks, not return values.
 */
using LanbeLia.Models;
using System;

namespace LanbeLia.Services
{
    public interface IGoogleManager
    {
        void LogIn(Action<GoogleLoginResponse> OnLoginComplete);
        void LogOut(Action<string> OnLogoutComplete);
        void CheckCurrentUser();
    }
}
