/*
 * Lazily resolves and caches IGoogleManager through DependencyService; a null result is retried
 * later.
 */
using Xamarin.Forms;

namespace LanbeLia.Services
{
    public static class GoogleManager
    {
        static IGoogleManager _instance;
        public static IGoogleManager Instance
            => _instance ?? (_instance = DependencyService.Get<IGoogleManager>());
    }
}
