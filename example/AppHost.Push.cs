using System;
using System.Collections.Generic;
using System.Linq;
using Caldeno.Models;
using LanbeLia.Helpers;
using LanbeLia.Services;
using Plugin.FirebasePushNotification;
using Plugin.Geofence;

namespace Caldeno.Example
{
    /// <summary>
    /// The host's part in pushes and store notifications, as the Android part does it: the
    /// plugins' services, and the intent a tapped notification opens the app with.
    /// </summary>
    public static partial class AppHost
    {
        /// <summary>
        /// The push service; a host or test delivers pushes through it.
        /// </summary>
        public static FirebasePushNotificationImplementation Push => (FirebasePushNotificationImplementation)CrossFirebasePushNotification.Current;

        /// <summary>
        /// The geofence service; a host or test reports the phone's position through it.
        /// </summary>
        public static GeofenceImplementation Geofence => (GeofenceImplementation)CrossGeofence.Current;

        /// <summary>
        /// A tapped local (store) notification opens the app with its content as extras, as
        /// LocalNotificationImpl builds its intent. Call it on the main thread.
        /// </summary>
        public static void OpenLocalNotification(LocalNotificationInfo notification)
        {
            OnNewIntent(new Dictionary<string, string>
            {
                ["category"] = notification?.Category,
                ["itemid"] = notification?.ItemId,
                ["title"] = notification?.Title,
                ["message"] = notification?.Message
            });
        }

        /// <summary>
        /// The app is opened with an intent carrying these extras (a tapped push or local
        /// notification), as MainActivity.OnNewIntent hands it to
        /// PushNotificationHandlerAndroid.OnReceivePushNotification. Call it on the main thread.
        /// </summary>
        public static void OnNewIntent(IDictionary<string, string> extras)
        {
            if (extras == null)
            {
                return;
            }

            string category = string.Empty;
            string itemid = string.Empty;
            string title = string.Empty;
            string message = string.Empty;
            string iconnumber = string.Empty;
            string action_destination = string.Empty;
            string extra = string.Empty;

            foreach (var pair in extras)
            {
                switch (pair.Key)
                {
                    case "category":
                    case "aps.category":
                        category = pair.Value;
                        break;
                    case "extra":
                    case "aps.extra":
                        extra = pair.Value;
                        break;
                    case "aps.ID":
                    case "ID":
                        itemid = pair.Value;
                        break;
                    case "title":
                    case "aps.alert.title":
                        title = pair.Value;
                        break;
                    case "aps.alert.body":
                    case "message":
                    case "aps.message":
                        message = pair.Value;
                        break;
                    case "aps.iconnumber":
                    case "iconnumber":
                        iconnumber = pair.Value;
                        break;
                    case "aps.itemid":
                    case "itemid":
                        // The "itemid" keys give the destination; the app's itemid comes from "ID".
                        action_destination = pair.Value;
                        break;
                }
            }

            AppMobileSettings.PushRecive = true;
            AppMobileSettings.PushNotificationCategory = category;
            AppMobileSettings.PushNotificationID = itemid;
            AppMobileSettings.PushNotificationTitle = title;
            AppMobileSettings.PushNotificationMessage = message;
            AppMobileSettings.PushNotificationIconNumber = iconnumber;
            AppMobileSettings.PushNotificationExtra = extra;

            if (Int32.TryParse(category, out int categoryNum))
            {
                if (Enum.IsDefined(typeof(PushNotificationCategory), categoryNum))
                {
                    AppMobileSettings.PushNotificationNavigatePush = true;
                    PushNotificationHandler.ProcessPushNotification((PushNotificationCategory)categoryNum, itemid, title, message, iconnumber, action_destination, extra, true);
                }
            }
            else
            {
                // FirebasePushNotificationManager.ProcessIntent: the plugin reports the opened
                // notification with the extras as its data.
                Push.OpenNotification(extras.Where(p => p.Value != null).ToDictionary(p => p.Key, p => (object)p.Value));
            }
        }
    }
}
