/*
 * Lazily resolves and caches IDBFirebaseManager through DependencyService; a null result is looked
 * up again on the next access.
 */
using Xamarin.Forms;

namespace LanbeLia.Services
{
    public static class DBFirebaseManager
    {
        static IDBFirebaseManager _instance;
        public static IDBFirebaseManager Instance
            => _instance ?? (_instance = DependencyService.Get<IDBFirebaseManager>());
    }
}
