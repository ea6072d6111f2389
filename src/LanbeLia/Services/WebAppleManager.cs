/*
 * Signs in with Apple through a browser flow rather than a native API. It builds an authorization
 * URL with AppleSignInClient, opens it with WebAuthenticator, and turns the callback result into
 * an AppleLoginResponse.
 */
using System.Threading.Tasks;
using LanbeLia.Helpers.AppleSignIn;
using LanbeLia.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanbeLia.Services
{
    public class WebAppleManager : IAppleManager
    {
        public bool IsAppleNativeAvailable
        {
            get
            {
                return false;
            }
        }

        public async Task<AppleLoginResponse> SignInAsync()
        {
            try
            {
                var client = new AppleSignInClient(
                    "YOUR_APPLE_SERVICE_ID",
                    "YOUR_APPLE_TEAM_ID",
                    "YOUR_APPLE_KEY_ID",
                    new System.Uri("https://auth.example/__/auth/handler"),
                    "YOUR_APPLE_PRIVATE_KEY",
                    Util.GenerateState(),
                    Util.GenerateNonce()
                );

                var callbackUri = new System.Uri("caldenoapp://");

                // Waits until the browser returns to the app's callback scheme. State and nonce
                // are generated fresh for each attempt.
                var result = await WebAuthenticator.AuthenticateAsync(client.GenerateAuthorizationUrl(), callbackUri);

                if (result != null)
                {
                    return AppleLoginResponse.CreateResponse(AppleUser.FromWebAuhtenticatorResult(result));
                }
            }
            catch (System.Exception)
            {
            }

            // Reached on a null result or any caught exception, so callers get an error response
            // instead of an exception.
            return AppleLoginResponse.ErrorResponse("Error");
        }
    }
}
