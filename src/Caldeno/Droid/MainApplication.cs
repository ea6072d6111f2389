/*
 * Application class that sets up push notifications, tracks the current activity and starts the
 * background geofence service when the process starts. OnCreate registers this instance for
 * activity lifecycle callbacks. The Created, Started and Resumed handlers keep
 * CrossCurrentActivity pointing at the latest activity, and Destroyed clears the app's
 * notifications. AppContext is a static copy of the application context; the static
 * StartGeofenceService and StopGeofenceService depend on it, so they can only run after OnCreate
 * has assigned it.
 */
using Android.App;
using Android.Runtime;
using Plugin.CurrentActivity;
using Plugin.FirebasePushNotification;
using System;
using LanbeLia.Droid.Services.Geofence;
using Android.Graphics;
using Android.Content;

namespace Caldeno.Droid
{
    [Application(Debuggable = false)]
    public class MainApplication : Application, Application.IActivityLifecycleCallbacks
    {
        public static Context AppContext;
        /// <summary>
        /// The id and name feed both the plugin defaults and the channel created in OnCreate, so
        /// both refer to the same channel.
        /// </summary>
        internal static readonly string CHANNEL_ID = "com.caldenomobile.notificationchannel";
        internal static readonly string CHANNEL_NAME = "CaldeNo canal de notificaciones";
        internal static readonly int NOTIFICATION_ID = 101;

        //  Inicio configuraciones para servicios en backgound geofencing

        public MainApplication(IntPtr handle, JniHandleOwnership transer)
          :base(handle, transer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();
            CrossCurrentActivity.Current.Init(this);
            this.RegisterActivityLifecycleCallbacks(this);

            // Notification channels exist from API level 26. On older versions this block is
            // skipped and only the plugin settings after it apply.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 26)
            {
                FirebasePushNotificationManager.DefaultNotificationChannelId = CHANNEL_ID;
                FirebasePushNotificationManager.DefaultNotificationChannelName = CHANNEL_NAME;
                NotificationChannel channel = new NotificationChannel(CHANNEL_ID, CHANNEL_NAME, NotificationImportance.Default);
                channel.Description = "Firebase Cloud Messages appear in this channel";
                channel.EnableLights(true);
                channel.SetShowBadge(true);
                channel.LockscreenVisibility = NotificationVisibility.Public;

                NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
                notificationManager.CreateNotificationChannel(channel);
            }

            FirebasePushNotificationManager.IconResource = 2131165638;
            FirebasePushNotificationManager.Color = new Color?(Color.ParseColor("#C30E2E"));
            // The channel defaults, icon and color are assigned before Initialize, so they are
            // already in place when the plugin starts.
            FirebasePushNotificationManager.Initialize(this, false, true, true);

            // StartGeofenceService below reads AppContext, so this assignment has to come first.
            // Calling either static service method before this point throws a
            // NullReferenceException.
            AppContext = ApplicationContext;

            Plugin.Geofence.CrossGeofence.GeofencePriority = Plugin.Geofence.GeofencePriority.BalancedPower;
            Plugin.Geofence.CrossGeofence.RequestLocationPermission = true;
            Plugin.Geofence.CrossGeofence.RequestNotificationPermission = true;

            StartGeofenceService();
        }

        /// <summary>
        /// Android does not call OnTerminate on production devices, so this notification clearing
        /// is not guaranteed; OnActivityDestroyed repeats it.
        /// </summary>
        public override void OnTerminate()
        {
            base.OnTerminate();

            // Clear all notifications
            NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            notificationManager.CancelAll();

            this.UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        /// <summary>
        /// This runs for any of the app's activities, so destroying one activity also removes every
        /// notification the app is showing.
        /// </summary>
        public void OnActivityDestroyed(Activity activity)
        {
            // Clear all notifications
            NotificationManager notificationManager = (NotificationManager)GetSystemService(Context.NotificationService);
            notificationManager.CancelAll();
        }

        public void OnActivityPaused(Activity activity)
        {
        }

        public void OnActivityResumed(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
        {
        }

        public void OnActivityStarted(Activity activity)
        {
            CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
        }

        public static void StartGeofenceService()
        {
            // If the system refuses the start with IllegalStateException, the exception is
            // swallowed and the alarm step still runs, so no error reaches the caller.
            try
            {
                AppContext.StartService(new Intent(AppContext, typeof(GeofenceService)));
            }
            catch (Java.Lang.IllegalStateException)
            {
                // Refused while the app is in the background on Android 8 and later.
            }

            if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
            {
                // A PendingIntent with the same request code 0 and an equal service Intent matches
                // one scheduled earlier. Cancel therefore removes any alarm that would restart
                // GeofenceService.
                PendingIntent intent = PendingIntent.GetService(AppContext, 0, new Intent(AppContext, typeof(GeofenceService)), 0);

                AlarmManager alarm = (AlarmManager)AppContext.GetSystemService(Context.AlarmService);
                alarm.Cancel(intent);
            }
        }

        public static void StopGeofenceService()
        {
            // After stopping the service, this cancels the same alarm as StartGeofenceService.
            AppContext.StopService(new Intent(AppContext, typeof(GeofenceService)));

            if ((int)Android.OS.Build.VERSION.SdkInt >= 19)
            {
                PendingIntent intent = PendingIntent.GetService(AppContext, 0, new Intent(AppContext, typeof(GeofenceService)), 0);

                AlarmManager alarm = (AlarmManager)AppContext.GetSystemService(Context.AlarmService);
                alarm.Cancel(intent);
            }
        }
        //  Fin configuraciones para servicios en backgound geofencing
    }
}
