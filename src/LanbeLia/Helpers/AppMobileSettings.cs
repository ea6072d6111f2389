using Xamarin.Essentials;

namespace LanbeLia.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static partial class AppMobileSettings
    {
        /// <summary>
        /// Wipes both stores, plain preferences first and then every secure entry, so afterwards
        /// every property reads as its default.
        /// </summary>
        public static void ClearAll()
        {
            ClearAllPreferences();
            ClearAllSecure();
        }

        /// <summary>
        /// After this, preference getters return their declared defaults, so OpenWalkthrough reads
        /// true again.
        /// </summary>
        public static void ClearAllPreferences()
        {
            Preferences.Clear();
        }

        public static void ClearAllSecure()

        {
            // SecureStorage
            SecureStorage.RemoveAll();
        }

        public static void SetProperty(string name, string value)
        {
            Preferences.Set(name, value);
        }

        public static void SetProperty(string name, bool value)
        {
            Preferences.Set(name, value);
        }

        public static bool GetProperty(string name, bool defaultValue = false)
        {
            return Preferences.Get(name, defaultValue);
        }

        public static string GetProperty(string name, string defaultValue = "")
        {
            return Preferences.Get(name, defaultValue);
        }

        /// <summary>
        /// A null value is stored as an empty string, so reading it back yields "" instead of the
        /// caller's default.
        /// </summary>
        public static void SetSecureProperty(string name, string value)
        {
            SecureStorage.SetAsync(name, value ?? "").GetAwaiter().GetResult();
        }

        /// <summary>
        /// The default is returned only when the key is absent; a stored empty string comes back as
        /// "".
        /// </summary>
        public static string GetSecureProperty(string name, string defaultValue = "")
        {
            return SecureStorage.GetAsync(name).Result ?? defaultValue;
        }

        /// <summary>
        /// Booleans are kept as the text "1" or "0" so they fit the string-only secure store.
        /// </summary>
        public static void SetSecureProperty(string name, bool value)
        {
            SecureStorage.SetAsync(name, value ? "1" : "0").GetAwaiter().GetResult();
        }

        /// <summary>
        /// A missing key and any stored text other than "1" both read as false.
        /// </summary>
        public static bool GetSecureProperty(string name)
        {
            return (SecureStorage.GetAsync(name)?.Result) == "1";
        }
    }
}
