/*
 * Hosts the Xamarin.Forms app as the launcher activity and feeds incoming intents into shared app
 * state. OnCreate initializes the platform plugins, Forms and the geofence plugin in a fixed
 * order, creates the notification channel, and loads App. It then hands the launch intent to
 * Firebase Dynamic Links and to PushNotificationHandlerAndroid. OnNewIntent repeats those two
 * intent steps for intents delivered to the running activity. Reset-password links and push extras
 * end up in AppMobileSettings, where the shared App code reads them.
 */
namespace Caldeno.Droid
{
    using Acr.UserDialogs;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Content.Res;
    using Android.Gms.Tasks;
    using Android.OS;
    using Android.Runtime;
    using Firebase;
    using Firebase.DynamicLinks;
    using FFImageLoading.Forms.Platform;
    using LanbeLia.Droid.Services;
    using LanbeLia.Services.Geofence;
    using Plugin.CurrentActivity;
    using Plugin.Geofence;
    using Rg.Plugins.Popup;
    using System;
    using System.Globalization;
    using System.Linq;
    using Android.Net;
    using UXDivers.Artina.Shared;
    using UXDivers.Artina.Shared.GrialSdk.Native.Models;
    using UXDivers.Effects;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using Color = Xamarin.Forms.Color;
    using Xamarians.MediaPlayer.Droid;
    using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

    /// <summary>
    /// Because these configuration changes are declared, rotation, UI mode and screen-size changes
    /// do not recreate the activity; they arrive in OnConfigurationChanged instead. The intent
    /// filter opens this activity for https links to the declared host under any path.
    /// </summary>
    [Activity(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/MyTheme.Splash", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize )]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        DataHost = "deeplinks.example",
        DataScheme = "https",
        DataPathPrefix = "/",
        Categories = new[]
        {
            Android.Content.Intent.CategoryBrowsable,
            Android.Content.Intent.CategoryDefault
        })]
    public class MainActivity : FormsAppCompatActivity
    {
        // Locale captured in OnCreate and compared against each new configuration in
        // OnConfigurationChanged.
        private Java.Util.Locale _locale;

        // Set at the very start of OnCreate, so it holds the most recently created activity;
        // PushNotificationHandlerAndroid passes it to
        // FirebasePushNotificationManager.ProcessIntent.
        public static MainActivity Instance { get; private set; }

        protected override void OnCreate(Bundle bundle)
        {
            Instance = this;

            Window.RequestFeature(Android.Views.WindowFeatures.ActionBar);
            // The splash style from the Activity attribute covers the launch window; switching to
            // MainTheme before base.OnCreate gives the content the main theme.
            SetTheme(Resource.Style.MainTheme);

            Android.Views.Window window = Window;
            window.SetStatusBarColor(Color.FromHex("#000000").ToAndroid());
            window.SetNavigationBarColor(Color.FromHex("#000000").ToAndroid());

            ToolbarResource = Resource.Layout.toolbar;
            TabLayoutResource = Resource.Layout.tabs;

            // CrossCurrentActivity, Firebase, Popup and UserDialogs all receive this activity
            // before base.OnCreate and before Forms.Init.
            CrossCurrentActivity.Current.Init(this, bundle);

            FirebaseApp.InitializeApp(this);

            Popup.Init(this);

            UserDialogs.Init(this);

            CachedImageRenderer.Init(true);
            base.OnCreate(bundle);

            Xamarin.Essentials.Platform.Init(this, bundle);
            CachedImageRenderer.Init(false);

            // Flags must be set before Forms.Init()
            Forms.SetFlags("Shapes_Experimental");

            Forms.Init(this, bundle);

            // Needs to be called AFTER Forms.Init()
            GrialKit.Init(this, "Caldeno.Droid.GrialLicense");

            VideoPlayerRenderer.Init(this);

            // effects
            FormsHelper.ForceLoadingAssemblyContainingType(typeof(UXDivers.Effects.Effects));

            // The guard is needed because GeofenceService performs the same initialization and may
            // already have run in this process.
            if (!Plugin.Geofence.CrossGeofence.IsInitialized)
            {
                Plugin.Geofence.CrossGeofence.Initialize<CrossGeofenceListener>(GeofencePriority.BalancedPower);
            }

            // The channel must exist before LocalNotificationImpl publishes on it. Both sides read
            // the same notification_channel_id resource.
            CreateNotificationChannel();

            // Captured after Forms.Init and before LoadApplication; it is never refreshed
            // afterward, so the comparison always uses the launch-time locale.
            _locale = Resources.Configuration.Locale;

            // Its only effect is to create and discard an UmAlQuraCalendar, which gives that type
            // a direct reference from app code.
            ReferenceCalendars();

            // Runs after every Init call above, because the shared App depends on those plugins.
            LoadApplication(new App());

            // Solve issue with entry / editor focus when not using AdjustNothing
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);

            // Bundle dynamic links from firebase
            FirebaseDynamicLinks.Instance.GetDynamicLink(Intent).AddOnCompleteListener(new GetDynamicLinkOnCompleteListerner());

            // Runs after LoadApplication, so App exists when the push fields are stored and
            // dispatched.
            PushNotificationHandlerAndroid.OnReceivePushNotification(Intent);
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);

            // Intents delivered to an already running activity go through the same two steps as
            // the launch intent in OnCreate.
            FirebaseDynamicLinks.Instance.GetDynamicLink(intent).AddOnCompleteListener(new GetDynamicLinkOnCompleteListerner());

            PushNotificationHandlerAndroid.OnReceivePushNotification(intent);
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);

            GrialKit.NotifyConfigurationChanged(newConfig);

            // Android versions up to 4.4 do not properly update languages. Manually recreate activity whenever language is changed
            if ((int)Build.VERSION.SdkInt <= (int)BuildVersionCodes.Kitkat && !_locale.Equals(newConfig.Locale))
            {
                Recreate();
            }
        }

        protected override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Every activity result is forwarded to both sign-in managers in turn, whatever its
            // request code.
            GoogleManagerImpl.OnActivityResult(requestCode, resultCode, data);
            FacebookManagerImpl.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Xamarin.Essentials receives permission results before the base class does.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        void CreateNotificationChannel()
        {
            // Only applies to API 26 (Android 8.0) and later, where notification channels exist.
            if ((int)Build.VERSION.SdkInt > 25)
            {
                string CHANNEL_ID = Resources.GetString(Resource.String.notification_channel_id);
                string CHANNEL_TITLE = Resources.GetString(Resource.String.notification_channel_title);
                string CHANNEL_DESCRIPTION = GetString(Resource.String.notification_channel_description);

                NotificationChannel channel = new NotificationChannel(CHANNEL_ID, CHANNEL_TITLE, NotificationImportance.Default);
                channel.Description = CHANNEL_DESCRIPTION;
                (GetSystemService(Context.NotificationService) as NotificationManager).CreateNotificationChannel(channel);
            }
        }

        void ReferenceCalendars()
        {
            var force = new UmAlQuraCalendar();
        }
    }

    /// <summary>
    /// Handles the result of a dynamic link lookup. It acts only when the task succeeded, the
    /// result is a PendingDynamicLinkData, and the link has mode=resetPassword and an oobCode
    /// parameter. For example, ?mode=resetPassword&amp;oobCode=X stores true and X, then opens the
    /// change-password page. Every other case does nothing.
    /// </summary>
    public class GetDynamicLinkOnCompleteListerner : Java.Lang.Object, IOnCompleteListener
    {
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                if (task.Result is PendingDynamicLinkData data)
                {
                    if (data.Link?.QueryParameterNames?.Contains("mode") == true)
                    {
                        if (data.Link?.GetQueryParameter("mode") == "resetPassword")
                        {
                            if (data.Link?.QueryParameterNames?.Contains("oobCode") == true)
                            {
                                // The flag and code are stored before GoToChangePassword, so the
                                // change-password page can read both when it opens.
                                LanbeLia.Helpers.AppMobileSettings.ResetPassword = true;
                                LanbeLia.Helpers.AppMobileSettings.ResetPassordCode = data.Link.GetQueryParameter("oobCode")?.ToString();
                                App.GoToChangePassword();
                            }
                        }
                    }
                }
            }
        }
    }
}
