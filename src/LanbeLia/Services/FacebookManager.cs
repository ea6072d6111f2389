/*
 * Lazily resolves and caches IFacebookManager through DependencyService; a null result is looked
 * up again on the next access.
 */
using Xamarin.Forms;

namespace LanbeLia.Services
{
    public static class FacebookManager
    {
        static IFacebookManager _instance;
        public static IFacebookManager Instance
            => _instance ?? (_instance = DependencyService.Get<IFacebookManager>());
    }
}
