/*
 * Exposes the platform's IAppleManager through a static property that resolves it from Xamarin's
 * DependencyService on first read and caches it for later reads.
 */
using LanbeLia.Helpers.AppleSignIn;
using LanbeLia.Models;
using Xamarin.Forms;

namespace LanbeLia.Services
{
    public static class AppleManager
    {
        private static IAppleManager _instance;

        public static IAppleManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = DependencyService.Get<IAppleManager>();
                }
                return _instance;
            }
        }
    }
}
