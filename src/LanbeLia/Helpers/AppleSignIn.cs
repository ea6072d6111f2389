/*
 * Builds the Sign in with Apple authorize URL for the browser flow. Util supplies the random state
 * and nonce, which a caller generates first and passes to the client's constructor;
 * GenerateAuthorizationUrl then writes them into the query.
 */
using System;
using System.Security.Cryptography;

namespace LanbeLia.Helpers.AppleSignIn
{
    /// <summary>
    /// Builds the Sign in with Apple authorization request for the browser flow.
    /// </summary>
    public class AppleSignInClient
    {
        readonly string serviceId;
        readonly Uri redirectUri;
        readonly string state;
        readonly string nonce;

        public AppleSignInClient(string serviceId, string teamId, string keyId, Uri redirectUri, string privateKey, string state, string nonce)
        {
            this.serviceId = serviceId;
            this.redirectUri = redirectUri;
            this.state = state;
            this.nonce = nonce;
        }

        public Uri GenerateAuthorizationUrl()
        {
            // Every value is percent-escaped, so the space in "code id_token" becomes %20.
            // form_post asks Apple to send the result as a POST to redirectUri.
            return new Uri("https://appleid.apple.com/auth/authorize"
                + "?response_type=" + Uri.EscapeDataString("code id_token")
                + "&response_mode=form_post"
                + "&client_id=" + Uri.EscapeDataString(serviceId)
                + "&redirect_uri=" + Uri.EscapeDataString(redirectUri.ToString())
                + "&scope=" + Uri.EscapeDataString("name email")
                + "&state=" + Uri.EscapeDataString(state)
                + "&nonce=" + Uri.EscapeDataString(nonce));
        }
    }

    public static class Util
    {
        public static string GenerateState() => RandomString();

        public static string GenerateNonce() => RandomString();

        static string RandomString()
        {
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            // The 32 random bytes encode to 44 Base64 characters ending in one '=' pad; trimming
            // it leaves 43. Swapping '+' and '/' for '-' and '_' keeps the string URL-safe.
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
