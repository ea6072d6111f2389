// Stand-in for Plugin.Geofence: regions, locations, results and transitions.
using System;

namespace Plugin.Geofence
{
    public enum GeofenceTransition
    {
        Entered,
        Exited,
        Stayed,
        Unknown
    }

    public class GeofenceLocation
    {
        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    // A circle around a point (radius in metres) and which of its events notify.
    public class GeofenceCircularRegion
    {
        public GeofenceCircularRegion(string id, double latitude, double longitude, double radius,
            bool notifyOnEntry = true, bool notifyOnExit = true, bool notifyOnStay = false,
            bool showNotification = true, bool persistent = true, bool showEntryNotification = true,
            bool showExitNotification = true, bool showStayNotification = true)
        {
            Id = id;
            Latitude = latitude;
            Longitude = longitude;
            Radius = radius;
            NotifyOnEntry = notifyOnEntry;
            NotifyOnExit = notifyOnExit;
            NotifyOnStay = notifyOnStay;
            ShowNotification = showNotification;
            Persistent = persistent;
            ShowEntryNotification = showEntryNotification;
            ShowExitNotification = showExitNotification;
            ShowStayNotification = showStayNotification;
        }

        public string Id { get; }

        public double Latitude { get; }

        public double Longitude { get; }

        public double Radius { get; }

        public bool NotifyOnEntry { get; set; }

        public bool NotifyOnExit { get; set; }

        public bool NotifyOnStay { get; set; }

        public bool ShowNotification { get; set; }

        public bool ShowEntryNotification { get; set; }

        public bool ShowExitNotification { get; set; }

        public bool ShowStayNotification { get; set; }

        public string NotificationEntryMessage { get; set; }

        public bool Persistent { get; set; }

        // How long the device must stay inside before a Stayed transition.
        public TimeSpan StayedInThresholdDuration { get; set; }
    }

    // The state of one region after a transition.
    public class GeofenceResult
    {
        public string RegionId { get; set; }

        public GeofenceTransition Transition { get; set; } = GeofenceTransition.Unknown;

        public DateTime? LastEnterTime { get; set; }

        public DateTime? LastExitTime { get; set; }

        // Time since the last entry; null before any entry.
        public TimeSpan? SinceLastEntry
        {
            get { return LastEnterTime.HasValue ? DateTime.Now - LastEnterTime.Value : (TimeSpan?)null; }
        }
    }
}
