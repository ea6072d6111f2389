// Stand-in for Plugin.FirebasePushNotification: the push service. It keeps the token and the
// subscribed topics. The host (or a test) stands in for the phone's push service through
// IssueToken, ReceiveNotification, OpenNotification and SendNotificationAction, each of which
// raises the matching event.
using System;
using System.Collections.Generic;

namespace Plugin.FirebasePushNotification
{
    public class FirebasePushNotificationImplementation : IFirebasePushNotification
    {
        private readonly List<string> _topics = new List<string>();
        private readonly object _gate = new object();
        private string _token;

        public event EventHandler<FirebasePushNotificationTokenEventArgs> OnTokenRefresh;

        public event EventHandler<FirebasePushNotificationDataEventArgs> OnNotificationReceived;

        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationOpened;

        public event EventHandler<FirebasePushNotificationResponseEventArgs> OnNotificationAction;

        public string Token
        {
            get
            {
                lock (_gate)
                {
                    return _token;
                }
            }
        }

        // In the order subscribed.
        public string[] SubscribedTopics
        {
            get
            {
                lock (_gate)
                {
                    return _topics.ToArray();
                }
            }
        }

        // Registers the device; when no token exists yet, one is issued.
        public void RegisterForPushNotifications()
        {
            if (Token == null)
            {
                IssueToken();
            }
        }

        public void Subscribe(string topic)
        {
            if (string.IsNullOrWhiteSpace(topic))
            {
                throw new ArgumentException("A topic name is required.", nameof(topic));
            }

            lock (_gate)
            {
                if (!_topics.Contains(topic))
                {
                    _topics.Add(topic);
                }
            }
        }

        public void Unsubscribe(string topic)
        {
            lock (_gate)
            {
                _topics.Remove(topic);
            }
        }

        // Issues a new registration token (a fresh random one when none is given) and raises
        // OnTokenRefresh. Returns the token.
        public string IssueToken(string token = null)
        {
            token = string.IsNullOrEmpty(token) ? Guid.NewGuid().ToString("N") : token;
            lock (_gate)
            {
                _token = token;
            }

            OnTokenRefresh?.Invoke(this, new FirebasePushNotificationTokenEventArgs(token));
            return token;
        }

        // A notification delivered while the app is in the foreground.
        public void ReceiveNotification(IDictionary<string, object> data)
        {
            OnNotificationReceived?.Invoke(this, new FirebasePushNotificationDataEventArgs(Copy(data)));
        }

        // The user tapping a notification.
        public void OpenNotification(IDictionary<string, object> data)
        {
            OnNotificationOpened?.Invoke(this, new FirebasePushNotificationResponseEventArgs(Copy(data)));
        }

        // The user choosing the action with the given id on a notification.
        public void SendNotificationAction(string identifier, IDictionary<string, object> data)
        {
            OnNotificationAction?.Invoke(this, new FirebasePushNotificationResponseEventArgs(Copy(data), identifier));
        }

        private static IDictionary<string, object> Copy(IDictionary<string, object> data)
        {
            return data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data);
        }
    }
}
