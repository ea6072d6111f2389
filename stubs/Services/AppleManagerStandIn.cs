// Stands in for Sign in with Apple (IAppleManager; the shared WebAppleManager needs a browser): SignInAsync
// hands the app an Apple ID token for the stand-in Account (Apple's token names no one, only the
// account id and e-mail), or, when a test set NextError, the failure of the sign-in. As on Android,
// the native sign-in is not available unless a test says so.
using System.Threading.Tasks;
using LanbeLia.Models;
using LanbeLia.Services;

namespace Caldeno.Services.Stub
{
    public class AppleManagerStandIn : IAppleManager
    {
        public StandInAccount Account { get; set; } = new StandInAccount("001234.5f6e7d8c9b0a4f3e.1234", "marta.ruiz@example.com", "Marta", "Ruiz", null);

        /// <summary>
        /// When set, the next SignInAsync fails with this message (e.g. the user cancelled).
        /// </summary>
        public string NextError { get; set; }

        public bool IsAppleNativeAvailable { get; set; }

        public async Task<AppleLoginResponse> SignInAsync()
        {
            var error = NextError;
            NextError = null;
            if (error != null)
            {
                return AppleLoginResponse.ErrorResponse(error);
            }
            var account = Account;
            return AppleLoginResponse.CreateResponse(new AppleUser
            {
                Id = account.Id,
                IdToken = IdTokens.Create(IdTokens.AccountPayload("https://appleid.apple.com", account.Id, account.Email)),
                AccessToken = IdTokens.Opaque(),
                ProviderId = "apple.com"
            });
        }
    }
}
