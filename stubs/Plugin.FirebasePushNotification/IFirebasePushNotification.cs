// Stand-in for Plugin.FirebasePushNotification: the push service the app talks to, and the
// event arguments of its events.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public interface IFirebasePushNotification
    {
        // A new registration token was issued.
        event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        // A notification arrived while the app is in the foreground.
        event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        // The user opened a notification.
        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        // The user chose one of a notification's actions.
        event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;

        // The current registration token; null before one is issued.
        string Token { get; }

        string[] SubscribedTopics { get; }

        void RegisterForPushNotifications();

        void Subscribe(string topic);

        void Unsubscribe(string topic);
    }

    public class FirebasePushNotificationTokenEventArgs : EventArgs
    {
        public FirebasePushNotificationTokenEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }

    public class FirebasePushNotificationDataEventArgs : EventArgs
    {
        public FirebasePushNotificationDataEventArgs(IDictionary<string, object> data)
        {
            Data = data;
        }

        public IDictionary<string, object> Data { get; }
    }

    public class FirebasePushNotificationResponseEventArgs : EventArgs
    {
        public FirebasePushNotificationResponseEventArgs(IDictionary<string, object> data, string identifier = "")
        {
            Data = data;
            Identifier = identifier;
        }

        public IDictionary<string, object> Data { get; }

        // The chosen action's id; empty when the notification itself was opened.
        public string Identifier { get; }
    }
}
