/*
 * Lazily resolves and caches IRemoteConfigManager through DependencyService; a null result is
 * retried later.
 */
using Xamarin.Forms;

namespace LanbeLia.Services
{
    public static class RemoteConfigManager
    {
        static IRemoteConfigManager _instance;
        public static IRemoteConfigManager Instance
            => _instance ?? (_instance = DependencyService.Get<IRemoteConfigManager>());
    }
}
