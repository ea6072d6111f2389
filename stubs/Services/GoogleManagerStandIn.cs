// Stands in for Google Sign-In (the Android part's IGoogleManager, absent from Droid): LogIn hands the app
// a Google ID token for the stand-in Account, or, when a test set NextError, the failure of the
// sign-in, so that the app's own Firebase sign-in path runs with it.
using System;
using LanbeLia.Models;
using LanbeLia.Services;

namespace Caldeno.Services.Stub
{
    public class GoogleManagerStandIn : IGoogleManager
    {
        public StandInAccount Account { get; set; } = new StandInAccount("104857600123456789012", "ana.garcia@example.com", "Ana", "García", "https://example.com/fotos/ana.png");

        /// <summary>
        /// When set, the next LogIn fails with this message (e.g. the user closed the dialog).
        /// </summary>
        public string NextError { get; set; }

        public bool IsSignedIn { get; private set; }

        public void LogIn(Action<GoogleLoginResponse> OnLoginComplete)
        {
            var error = NextError;
            NextError = null;
            if (error != null)
            {
                OnLoginComplete?.Invoke(GoogleLoginResponse.CreateResponse(error));
                return;
            }
            IsSignedIn = true;
            var account = Account;
            OnLoginComplete?.Invoke(GoogleLoginResponse.CreateResponse(new GoogleUser
            {
                Id = account.Id,
                IdToken = IdTokens.Create(IdTokens.AccountPayload("https://accounts.google.com", account.Id, account.Email, account.Name, account.Picture)),
                AccessToken = IdTokens.Opaque(),
                DisplayName = account.Name,
                Email = account.Email,
                GivenName = account.GivenName,
                FamilyName = account.FamilyName,
                PhotoUrl = account.Picture,
                AccountName = account.Email,
                AccountType = "com.google",
                ProviderId = "google.com"
            }));
        }

        public void LogOut(Action<string> OnLogoutComplete)
        {
            IsSignedIn = false;
            OnLogoutComplete?.Invoke(null);
        }

        /// <summary>
        /// The signed-in account lives in IsSignedIn; there is nothing to refresh.
        /// </summary>
        public void CheckCurrentUser()
        {
        }
    }
}
