// Stands in for the Facebook SDK (the Android part's IFacebookManager, absent from Droid): Login hands the
// app an access token for the stand-in Account, or, when a test set NextError, the failure of the
// login, so that the app's own Firebase sign-in path runs with it. LogEvent keeps the app-event names
// in Events, in the order logged.
using System;
using System.Collections.Generic;
using System.Linq;
using LanbeLia.Models;
using LanbeLia.Services;

namespace Caldeno.Services.Stub
{
    public class FacebookManagerStandIn : IFacebookManager
    {
        readonly List<string> events = new List<string>();

        public StandInAccount Account { get; set; } = new StandInAccount("10158765432101234", "luis.perez@example.com", "Luis", "Pérez", "https://example.com/fotos/luis.png");

        /// <summary>
        /// When set, the next Login fails with this message (e.g. the user cancelled).
        /// </summary>
        public string NextError { get; set; }

        public bool IsLoggedIn { get; private set; }

        public IReadOnlyList<string> Events
        {
            get { lock (events) return events.ToList(); }
        }

        public void Login(Action<FacebookLoginResponse> onLoginComplete)
        {
            var error = NextError;
            NextError = null;
            if (error != null)
            {
                onLoginComplete?.Invoke(FacebookLoginResponse.CreateResponse(error));
                return;
            }
            IsLoggedIn = true;
            var account = Account;
            var token = IdTokens.Create(IdTokens.AccountPayload("https://www.facebook.com", account.Id, account.Email, account.Name, account.Picture));
            onLoginComplete?.Invoke(FacebookLoginResponse.CreateResponse(new FacebookUser(account.Id, token, account.GivenName, account.FamilyName, account.Email, account.Picture)));
        }

        public void Logout()
        {
            IsLoggedIn = false;
        }

        public void LogEvent(string eventName)
        {
            lock (events)
            {
                events.Add(eventName);
            }
        }

        public void LogEvent(FacebookEventType eventType) => LogEvent(eventType.ToString());
    }
}
