// Replacement for Xamarin.Essentials: the served Xamarin.Essentials 1.8.1 netstandard build
// throws NotImplementedInReferenceAssemblyException for every device call the app makes, so this
// assembly of the same name stands in for it. This file: the share sheet, which here only
// records each request for a host or a test to read.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareTextRequest
    {
        public string Title { get; set; }

        public string Subject { get; set; }

        public string Text { get; set; }

        public string Uri { get; set; }
    }

    public static class Share
    {
        private const int Kept = 50;
        private static readonly List<ShareTextRequest> _requests = new List<ShareTextRequest>();

        // The most recent requests, oldest first.
        public static IReadOnlyList<ShareTextRequest> Requests
        {
            get
            {
                lock (_requests)
                {
                    return _requests.ToArray();
                }
            }
        }

        public static Task RequestAsync(ShareTextRequest request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (string.IsNullOrWhiteSpace(request.Text) && string.IsNullOrWhiteSpace(request.Uri))
            {
                throw new ArgumentException("Both the text and the uri are empty.", nameof(request));
            }

            lock (_requests)
            {
                _requests.Add(request);
                if (_requests.Count > Kept)
                {
                    _requests.RemoveAt(0);
                }
            }
            return Task.CompletedTask;
        }
    }
}
