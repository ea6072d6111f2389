/*
 * Reads notification fields from an intent's extras, stores them in AppMobileSettings, and
 * dispatches the notification. MainActivity calls it from OnCreate and OnNewIntent, so it runs for
 * every launch or new intent that carries extras, including taps on the geofence notifications
 * built by LocalNotificationImpl. Keys with and without an "aps." prefix fill the same fields. A
 * category that parses to a defined PushNotificationCategory goes to the shared
 * PushNotificationHandler; a non-numeric one goes to FirebasePushNotificationManager instead.
 */
namespace LanbeLia.Droid.Services
{
    using Android.Content;
    using Caldeno.Droid;
    using LanbeLia.Helpers;
    using LanbeLia.Services;
    using Plugin.FirebasePushNotification;
    using System;

    public static class PushNotificationHandlerAndroid
    {
        /// <summary>
        /// Nothing happens for a null intent or for one without extras. Otherwise every field
        /// starts empty and stays empty when its key is absent.
        /// </summary>
        public static void OnReceivePushNotification(Intent intent)
        {
            if (intent != null)
            {
                if (intent.Extras != null)
                {
                    string category = string.Empty;
                    string itemid = string.Empty;
                    string title = string.Empty;
                    string message = string.Empty;
                    string iconnumber = string.Empty;
                    string action_destination = string.Empty;
                    string extra = string.Empty;

                    // Keys are visited in Bundle order. When both "category" and "aps.category",
                    // or both "extra" and "aps.extra", are present, whichever comes last wins.
                    foreach (string key in intent.Extras.KeySet())
                    {
                        if (key == "category")
                        {
                            category = intent.Extras.GetString(key);
                        }
                        if (key == "extra")
                        {
                            extra = intent.Extras.GetString(key);
                        }
                        switch (key)
                        {
                            case "aps.category":
                                category = intent.Extras.GetString(key);
                                break;
                            // "ID" and "aps.ID" fill itemid, while lowercase "itemid" and
                            // "aps.itemid" fill action_destination; the two stay separate values.
                            case "aps.ID":
                            case "ID":
                                itemid = intent.Extras.GetString(key);
                                break;
                            case "title":
                            case "aps.alert.title":
                                title = intent.Extras.GetString(key);
                                break;
                            case "aps.alert.body":
                            case "message":
                            case "aps.message":
                                message = intent.Extras.GetString(key);
                                break;
                            case "aps.extra":
                                extra = intent.Extras.GetString(key);
                                break;
                            case "aps.iconnumber":
                            case "iconnumber":
                                iconnumber = intent.Extras.GetString(key);
                                break;
                            case "aps.itemid":
                            case "itemid":
                                action_destination = intent.Extras.GetString(key);
                                break;
                            default:
                                break;
                        }
                    }

                    // PushRecive becomes true for any intent with extras, even when no key
                    // matched. All fields are stored before any dispatch.
                    AppMobileSettings.PushRecive = true;
                    AppMobileSettings.PushNotificationCategory = category;
                    AppMobileSettings.PushNotificationID = itemid;
                    AppMobileSettings.PushNotificationTitle = title;
                    AppMobileSettings.PushNotificationMessage = message;
                    AppMobileSettings.PushNotificationIconNumber = iconnumber;
                    AppMobileSettings.PushNotificationExtra = extra;

                    // Example: category "3" parses to 3 and is dispatched only if 3 is a defined
                    // PushNotificationCategory value; an undefined number does nothing further. An
                    // empty or non-numeric category fails TryParse and takes the else branch.
                    if (Int32.TryParse(category, out int categoryNum))
                    {
                        if (Enum.IsDefined(typeof(PushNotificationCategory), categoryNum))
                        {
                            // Set before the call, so ProcessPushNotification and anything it
                            // triggers already see it.
                            AppMobileSettings.PushNotificationNavigatePush = true;
                            LanbeLia.Services.PushNotificationHandler.ProcessPushNotification((PushNotificationCategory)categoryNum, itemid, title, message, iconnumber, action_destination, extra, true);
                        }
                    }
                    else
                    {
                        // Relies on the static MainActivity.Instance, which is set at the start of
                        // MainActivity.OnCreate, before either call site runs.
                        FirebasePushNotificationManager.ProcessIntent(MainActivity.Instance, intent, true);
                    }
                }
            }
        }
    }
}
