/*
 * Facebook contract: login reports through a callback; events log by free-form name or enum.
 */
using LanbeLia.Models;
using System;

namespace LanbeLia.Services
{
    public interface IFacebookManager
    {
        void Login(Action<FacebookLoginResponse> onLoginComplete);
        void Logout();
        void LogEvent(string eventName);
        void LogEvent(FacebookEventType eventType);
    }
}
