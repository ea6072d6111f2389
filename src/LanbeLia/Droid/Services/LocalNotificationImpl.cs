/*
 * Turns geofence transition results into Android notifications on the channel MainActivity
 * creates. ShowGeofenceNotification looks up the region registered with CrossGeofence and stops
 * unless both that region and the specific transition allow a notification. It then takes the
 * content from Helper.GetGeofenceRandomMessage and posts CreateNotification to the main thread.
 * CreateNotification fills in a default sound and icon on the shared CrossGeofence settings, and
 * builds a launch intent whose extras PushNotificationHandlerAndroid later reads. It publishes the
 * notification under a small rotating id held in a static counter that all instances share.
 */
namespace LanbeLia.Droid.Services
{
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Content.Res;
    using Android.Media;
    using Android.OS;
    using Android.Support.V4.App;
    using Android.Support.V4.Content;
    using Caldeno.Droid;
    using Caldeno.Helpers;
    using Caldeno.Models;
    using LanbeLia.Services.Geofence;
    using Plugin.Geofence;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Uri = Android.Net.Uri;

    public class LocalNotificationImpl : ILocalNotification
    {
        /// <summary>
        /// Next id to publish under the "geofence" tag. It cycles from 0 to 5 because
        /// CreateNotification resets it once it reaches NotificationMaxId.
        /// </summary>
        static int NotificationId;
        /// <summary>
        /// At most six geofence notifications stay visible at once; the seventh replaces the one
        /// with id 0.
        /// </summary>
        const int NotificationMaxId = 6;

        public LocalNotificationImpl()
        {
        }

        public void ShowGeofenceNotification(GeofenceResult result)
        {
            if (result != null)
            {
                // A null result, or a result for a region not registered in CrossGeofence.Current,
                // produces no notification.
                if (CrossGeofence.Current.Regions.ContainsKey(result.RegionId))
                {
                    var region = CrossGeofence.Current.Regions.GetValueOrDefault(result.RegionId);
                    if (region.ShowNotification)
                    {
                        LocalNotificationInfo notifInfo;
                        string text = result.ToString();

                        // For Entered, Exited and Stayed, the region's matching
                        // Show...Notification flag must be true or the method returns without
                        // notifying. Any other transition value falls through and notifies.
                        switch (result.Transition)
                        {
                            case GeofenceTransition.Entered:
                                if (region.ShowEntryNotification)
                                {
                                    text = string.IsNullOrEmpty(region.NotificationEntryMessage) ? text : region.NotificationEntryMessage;
                                }
                                else
                                {
                                    return;
                                }
                                break;
                            case GeofenceTransition.Exited:
                                if (region.ShowExitNotification)
                                {
                                    text = string.IsNullOrEmpty(region.NotificationExitMessage) ? text : region.NotificationExitMessage;
                                }
                                else
                                {
                                    return;
                                }
                                break;
                            case GeofenceTransition.Stayed:
                                if (region.ShowStayNotification)
                                {
                                    text = string.IsNullOrEmpty(region.NotificationStayMessage) ? text : region.NotificationStayMessage;
                                }
                                else
                                {
                                    return;
                                }
                                break;
                            default:
                                break;
                        }

                        notifInfo = Helper.GetGeofenceRandomMessage();

                        // The builder work is queued onto the main looper, so results handled on
                        // other threads still publish from the UI thread.
                        using (Handler handler = new Handler(Looper.MainLooper))
                        {
                            handler.Post(() =>
                            {
                                CreateNotification(notifInfo);
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any exception, Java or managed, ends the method with nothing published.
        /// </summary>
        private void CreateNotification(LocalNotificationInfo notificationInfo)
        {
            try
            {
                NotificationCompat.Builder builder = null;
                Context context = Application.Context;

                // Set default sound to use in case of Notifier sound was not specified.
                if (CrossGeofence.SoundUri == null)
                {
                    // Stored back on CrossGeofence, so the default is resolved once and reused by
                    // later notifications.
                    CrossGeofence.SoundUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);
                }

                // Set default Icon to use in case of Notifier Icon was not specified.
                try
                {
                    // Use application icon
                    if (CrossGeofence.IconResource == 0)
                    {
                        CrossGeofence.IconResource = context.ApplicationInfo.Icon;
                    }
                    // Remove invalid icons
                    else if (context.Resources.GetResourceName(CrossGeofence.IconResource) == null)
                    {
                        CrossGeofence.IconResource = context.ApplicationInfo.Icon;
                    }
                }
                catch (Resources.NotFoundException)
                {
                    // GetResourceName throws NotFoundException for an id that is not a resource;
                    // that case also falls back to the application icon.
                    CrossGeofence.IconResource = context.ApplicationInfo.Icon;
                }

                // Create an intent that will open the main activity 
                Intent resultIntent = context.PackageManager.GetLaunchIntentForPackage(context.PackageName);
                // ClearTop clears any activities above an existing instance of the launch
                // activity, so tapping returns to it instead of stacking another copy.
                resultIntent.AddFlags(ActivityFlags.ClearTop);
                Bundle bundle = new Bundle();
                // These keys match ones PushNotificationHandlerAndroid reads from MainActivity's
                // intent, so a tapped geofence notification takes the same path as a push. There,
                // "itemid" fills the action destination, not the item id.
                bundle.PutString("category", notificationInfo?.Category);
                bundle.PutString("itemid", notificationInfo?.ItemId);
                bundle.PutString("title", notificationInfo?.Title);
                bundle.PutString("message", notificationInfo?.Message);
                resultIntent.PutExtras(bundle);
                // The request code follows the notification id, so each visible notification keeps
                // its own pending intent slot.
                PendingIntent pendingResultIntent = PendingIntent.GetActivity(context, NotificationId % NotificationMaxId, resultIntent, PendingIntentFlags.OneShot | PendingIntentFlags.UpdateCurrent);

                // Create the style for the notification
                NotificationCompat.BigTextStyle style = new NotificationCompat.BigTextStyle();
                // When expanded, the notification shows the full message, with SummaryMessage as
                // the summary line.
                style.BigText(notificationInfo?.Message);
                style.SetSummaryText(notificationInfo?.SummaryMessage);

                // Must equal the id that MainActivity.CreateNotificationChannel registers; on
                // Android 8.0 and later, a notification on an unregistered channel is not shown.
                string CHANNEL_ID = Application.Context.Resources.GetString(Resource.String.notification_channel_id);

                builder = new NotificationCompat.Builder(context, CHANNEL_ID)
                .SetAutoCancel(true)                    // Dismiss from the notif. area when clicked
                .SetContentIntent(pendingResultIntent)  // Go here when clicked
                .SetContentTitle(notificationInfo?.Title)            // Set Title
                .SetSound(CrossGeofence.SoundUri)           // Set the notification sound
                .SetSmallIcon(CrossGeofence.IconResource)  // This is the icon to display
                .SetContentText(notificationInfo?.Message)          // the message to display.
                .SetStyle(style);

                // The large icon and accent color are applied only when set on CrossGeofence; a
                // Color of 0 means no color.
                if (CrossGeofence.LargeIconResource != null)
                {
                    builder.SetLargeIcon(CrossGeofence.LargeIconResource);
                }

                if (CrossGeofence.Color != 0)
                {
                    builder.SetColor(CrossGeofence.Color);
                }

                // Finally, publish the notification
                NotificationManager notificationManager = (NotificationManager)context.GetSystemService(Context.NotificationService);

                // Worked example: after six notifications NotificationId is 6. The next call uses
                // request code 6 % 6 = 0, resets the counter to 0, publishes id 0, and leaves the
                // counter at 1.
                if (NotificationId >= NotificationMaxId)
                {
                    NotificationId = 0;
                }

                // The tag and id together identify a notification, so reusing an id replaces the
                // older geofence notification with that id.
                notificationManager.Notify("geofence", NotificationId++, builder.Build());
            }
            catch (Java.Lang.Exception ex)
            {

            }
            catch (Exception ex)
            {

            }
        }
    }
}
