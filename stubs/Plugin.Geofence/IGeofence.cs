// Stand-in for Plugin.Geofence: the geofence service the app talks to.
using System;
using System.Collections.Generic;

namespace Plugin.Geofence
{
    public interface IGeofence
    {
        // Monitored regions by id.
        IReadOnlyDictionary<string, GeofenceCircularRegion> Regions { get; }

        // Last known state of each region by id.
        IReadOnlyDictionary<string, GeofenceResult> GeofenceResults { get; }

        bool IsMonitoring { get; }

        void IsLocationEnabled(Action<bool> returnAction);

        void StartMonitoring(IList<GeofenceCircularRegion> regions);

        void StopMonitoringAllRegions();
    }
}
