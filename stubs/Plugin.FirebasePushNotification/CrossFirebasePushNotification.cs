// Stand-in for Plugin.FirebasePushNotification: the entry point to the one push service.
// Initialize, called by the host at start as the Android app's MainApplication initialises the
// plugin, sets it up afresh (no token, no topics, no handlers).
namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        private static FirebasePushNotificationImplementation _current = new FirebasePushNotificationImplementation();

        public static IFirebasePushNotification Current
        {
            get { return _current; }
        }

        public static void Initialize()
        {
            _current = new FirebasePushNotificationImplementation();
        }
    }
}
