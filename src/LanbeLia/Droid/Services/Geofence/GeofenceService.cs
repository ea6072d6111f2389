/*
 * Android started service that ensures the geofence plugin is initialized with
 * CrossGeofenceListener, as MainActivity.OnCreate also does. It then notifies that listener
 * through OnAppStarted each time it receives a start command.
 */
namespace LanbeLia.Droid.Services.Geofence
{
    using Android.App;
    using Android.Content;
    using Android.Hardware;
    using Android.OS;
    using Android.Runtime;
    using LanbeLia.Services.Geofence;
    using Plugin.Geofence;

    [Service]
    public class GeofenceService : Service
    {
        public override void OnCreate()
        {
            base.OnCreate();
        }

        public override IBinder OnBind(Intent intent)
        {
            // Returning null means no client can bind, so the service runs only through start
            // requests.
            return null;
        }

        [return: GeneratedEnum]
        public override StartCommandResult OnStartCommand(Intent intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        {
            if (!CrossGeofence.IsInitialized)
            {
                CrossGeofence.Initialize<CrossGeofenceListener>(GeofencePriority.BalancedPower);
            }

            // Runs on every start command, including a restart of the sticky service by the
            // system.
            CrossGeofence.GeofenceListener.OnAppStarted();

            // Return that service will keep running even app is fully closed
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
