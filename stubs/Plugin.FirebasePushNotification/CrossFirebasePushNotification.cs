// Stand-in for Plugin.FirebasePushNotification: the entry point to the one push service.
namespace Plugin.FirebasePushNotification
{
    public static class CrossFirebasePushNotification
    {
        private static readonly FirebasePushNotificationImplementation _current = new FirebasePushNotificationImplementation();

        public static IFirebasePushNotification Current
        {
            get { return _current; }
        }
    }
}
