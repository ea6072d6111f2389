// Replacement for Xamarin.Essentials: the served Xamarin.Essentials 1.8.1 netstandard build
// throws NotImplementedInReferenceAssemblyException for every device call the app makes, so this
// assembly of the same name stands in for it. This file: the browser sign-in flow. There is no
// browser here, so every attempt ends as a user cancelling it would.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class WebAuthenticator
    {
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }
            if (callbackUrl == null)
            {
                throw new ArgumentNullException(nameof(callbackUrl));
            }

            var cancelled = new TaskCompletionSource<WebAuthenticatorResult>();
            cancelled.SetException(new TaskCanceledException("There is no browser; the sign-in was cancelled."));
            return cancelled.Task;
        }
    }

    // The values the sign-in page sent back on the callback address.
    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult()
        {
        }

        public WebAuthenticatorResult(IDictionary<string, string> properties)
        {
            foreach (var pair in properties)
            {
                Properties[pair.Key] = pair.Value;
            }
        }

        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        public string IdToken
        {
            get { return Get("id_token"); }
        }

        public string AccessToken
        {
            get { return Get("access_token"); }
        }

        public string Get(string key)
        {
            return Properties.TryGetValue(key, out var value) ? value : null;
        }
    }
}
