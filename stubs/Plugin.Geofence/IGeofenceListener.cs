// Stand-in for Plugin.Geofence: what the app implements to hear geofence events.
namespace Plugin.Geofence
{
    public interface IGeofenceListener
    {
        void OnAppStarted();

        void OnError(string error);

        void OnLocationChanged(GeofenceLocation location);

        void OnMonitoringStarted(string identifier);

        void OnMonitoringStopped();

        void OnMonitoringStopped(string identifier);

        void OnRegionStateChanged(GeofenceResult result);
    }
}
