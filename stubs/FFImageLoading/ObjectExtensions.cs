// Stand-in for FFImageLoading (core): the dispose helper the app uses on its
// CancellationTokenSources.
using System;

namespace FFImageLoading
{
    public static class ObjectExtensions
    {
        // Disposes the object; a null object or an exception from Dispose is ignored.
        public static void TryDispose(this IDisposable obj)
        {
            try
            {
                obj?.Dispose();
            }
            catch
            {
            }
        }
    }
}
