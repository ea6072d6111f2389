// Stand-in for Plugin.Geofence: the entry point. Current is the one geofence service;
// Initialize registers the listener that hears about its events, as the Android app does at
// start.
namespace Plugin.Geofence
{
    public static class CrossGeofence
    {
        private static readonly GeofenceImplementation _current = new GeofenceImplementation();

        public static IGeofence Current
        {
            get { return _current; }
        }

        public static void Initialize<T>() where T : IGeofenceListener, new()
        {
            _current.Listener = new T();
        }
    }
}
