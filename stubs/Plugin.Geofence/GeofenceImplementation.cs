// Stand-in for Plugin.Geofence: the geofence service. It keeps the monitored regions; the host
// (or a test) reports the device's position with ReportLocation, standing in for the phone's
// location service. Each report is checked against every region by great-circle distance;
// entering, staying in or leaving a region updates GeofenceResults and, when the region asks
// for that transition, tells the listener.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Plugin.Geofence
{
    public class GeofenceImplementation : IGeofence
    {
        private const double EarthRadiusMetres = 6371008.8;

        private readonly Dictionary<string, GeofenceCircularRegion> _regions = new Dictionary<string, GeofenceCircularRegion>();
        private readonly Dictionary<string, GeofenceResult> _results = new Dictionary<string, GeofenceResult>();
        private readonly object _gate = new object();
        private GeofenceLocation _lastLocation;

        // Set by CrossGeofence.Initialize.
        public IGeofenceListener Listener { get; set; }

        // Whether the device's location service is on; the phone here always has it on.
        public bool LocationEnabled { get; set; } = true;

        public IReadOnlyDictionary<string, GeofenceCircularRegion> Regions
        {
            get
            {
                lock (_gate)
                {
                    return new Dictionary<string, GeofenceCircularRegion>(_regions);
                }
            }
        }

        public IReadOnlyDictionary<string, GeofenceResult> GeofenceResults
        {
            get
            {
                lock (_gate)
                {
                    return new Dictionary<string, GeofenceResult>(_results);
                }
            }
        }

        public bool IsMonitoring
        {
            get
            {
                lock (_gate)
                {
                    return _regions.Count > 0;
                }
            }
        }

        public void IsLocationEnabled(Action<bool> returnAction)
        {
            returnAction?.Invoke(LocationEnabled);
        }

        // Adds or replaces the regions. A region the last known position already lies in is
        // entered at once.
        public void StartMonitoring(IList<GeofenceCircularRegion> regions)
        {
            if (regions == null)
            {
                throw new ArgumentNullException(nameof(regions));
            }

            GeofenceLocation location;
            lock (_gate)
            {
                foreach (var region in regions)
                {
                    _regions[region.Id] = region;
                    _results.Remove(region.Id);
                }
                location = _lastLocation;
            }

            foreach (var region in regions)
            {
                Listener?.OnMonitoringStarted(region.Id);
            }

            if (location != null)
            {
                Evaluate(location, regions);
            }
        }

        public void StopMonitoringAllRegions()
        {
            List<string> ids;
            lock (_gate)
            {
                ids = _regions.Keys.ToList();
                _regions.Clear();
                _results.Clear();
            }

            foreach (var id in ids)
            {
                Listener?.OnMonitoringStopped(id);
            }
            Listener?.OnMonitoringStopped();
        }

        // Called by the host or a test with the device's current position.
        public void ReportLocation(double latitude, double longitude)
        {
            var location = new GeofenceLocation { Latitude = latitude, Longitude = longitude };
            List<GeofenceCircularRegion> regions;
            lock (_gate)
            {
                _lastLocation = location;
                regions = _regions.Values.ToList();
            }

            Listener?.OnLocationChanged(location);
            Evaluate(location, regions);
        }

        // Great-circle (haversine) distance in metres.
        public static double DistanceInMetres(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            double dLat = ToRadians(latitude2 - latitude1);
            double dLon = ToRadians(longitude2 - longitude1);
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                + Math.Cos(ToRadians(latitude1)) * Math.Cos(ToRadians(latitude2)) * Math.Sin(dLon / 2) * Math.Sin(dLon / 2);
            return 2 * EarthRadiusMetres * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        private static double ToRadians(double degrees)
        {
            return degrees * Math.PI / 180;
        }

        private void Evaluate(GeofenceLocation location, IEnumerable<GeofenceCircularRegion> regions)
        {
            var now = DateTime.Now;
            var changes = new List<GeofenceResult>();

            lock (_gate)
            {
                foreach (var region in regions)
                {
                    if (!_regions.TryGetValue(region.Id, out var monitored) || monitored != region)
                    {
                        continue;
                    }

                    bool inside = DistanceInMetres(location.Latitude, location.Longitude, region.Latitude, region.Longitude) <= region.Radius;
                    _results.TryGetValue(region.Id, out var result);
                    bool wasInside = result != null
                        && (result.Transition == GeofenceTransition.Entered || result.Transition == GeofenceTransition.Stayed);

                    GeofenceTransition transition;
                    if (inside && !wasInside)
                    {
                        transition = GeofenceTransition.Entered;
                    }
                    else if (!inside && wasInside)
                    {
                        transition = GeofenceTransition.Exited;
                    }
                    else if (inside && result.Transition == GeofenceTransition.Entered
                        && now - result.LastEnterTime.Value >= region.StayedInThresholdDuration)
                    {
                        // Stay is checked only when a position is reported, whereas on the phone
                        // the system raises it by itself once the threshold has passed. For
                        // example, with a five-minute threshold and an entry at 10:00, a report at
                        // 10:03 changes nothing. The first report at or after 10:05 turns the
                        // region to Stayed. Without further reports, the region stays Entered.
                        transition = GeofenceTransition.Stayed;
                    }
                    else
                    {
                        continue;
                    }

                    if (result == null)
                    {
                        result = new GeofenceResult { RegionId = region.Id };
                        _results[region.Id] = result;
                    }

                    result.Transition = transition;
                    if (transition == GeofenceTransition.Entered)
                    {
                        result.LastEnterTime = now;
                    }
                    else if (transition == GeofenceTransition.Exited)
                    {
                        result.LastExitTime = now;
                    }

                    bool notify = transition == GeofenceTransition.Entered ? region.NotifyOnEntry
                        : transition == GeofenceTransition.Exited ? region.NotifyOnExit
                        : region.NotifyOnStay;
                    if (notify)
                    {
                        changes.Add(Copy(result));
                    }
                }
            }

            // The listener hears each change outside the lock, as it reads GeofenceResults.
            foreach (var change in changes)
            {
                Listener?.OnRegionStateChanged(change);
            }
        }

        private static GeofenceResult Copy(GeofenceResult result)
        {
            return new GeofenceResult
            {
                RegionId = result.RegionId,
                Transition = result.Transition,
                LastEnterTime = result.LastEnterTime,
                LastExitTime = result.LastExitTime,
            };
        }
    }
}
