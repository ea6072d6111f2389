// Stand-in for Plugin.Geofence: the entry point. Current is the one geofence service;
// Initialize, called by the host at start as the Android app does, sets it up afresh (no regions,
// no known position) with the listener that hears about its events.
namespace Plugin.Geofence
{
    public static class CrossGeofence
    {
        private static GeofenceImplementation _current = new GeofenceImplementation();

        public static IGeofence Current
        {
            get { return _current; }
        }

        public static void Initialize<T>() where T : IGeofenceListener, new()
        {
            _current = new GeofenceImplementation { Listener = new T() };
        }
    }
}
