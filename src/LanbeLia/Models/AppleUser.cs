using Xamarin.Essentials;

namespace LanbeLia.Models
{
    public class AppleUser : BaseUser
    {
        /// <summary>
        /// The tokens come back from Apple's login page through the WebAuthenticator callback.
        /// </summary>
        public static AppleUser FromWebAuhtenticatorResult(WebAuthenticatorResult result)
        {
            return new AppleUser
            {
                IdToken = result.IdToken,
                AccessToken = result.AccessToken,
                ProviderId = "apple.com"
            };
        }
    }
}
