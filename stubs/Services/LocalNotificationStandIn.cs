// Stands in for the Android part's local notifications (Droid LocalNotificationImpl): a geofence
// transition of a monitored region that shows notifications for that transition posts one, its content
// from Helper.GetGeofenceRandomMessage(); the posted notifications are kept in Shown, oldest first.
using System;
using System.Collections.Generic;
using System.Linq;
using Caldeno.Helpers;
using Caldeno.Models;
using LanbeLia.Services.Geofence;
using Plugin.Geofence;

namespace Caldeno.Services.Stub
{
    public class LocalNotificationStandIn : ILocalNotification
    {
        readonly List<LocalNotificationInfo> shown = new List<LocalNotificationInfo>();

        public IReadOnlyList<LocalNotificationInfo> Shown
        {
            get { lock (shown) return shown.ToList(); }
        }

        public void ShowGeofenceNotification(GeofenceResult result)
        {
            if (result == null || !CrossGeofence.Current.Regions.TryGetValue(result.RegionId, out var region) || !region.ShowNotification)
            {
                return;
            }
            switch (result.Transition)
            {
                case GeofenceTransition.Entered when !region.ShowEntryNotification:
                case GeofenceTransition.Exited when !region.ShowExitNotification:
                case GeofenceTransition.Stayed when !region.ShowStayNotification:
                    return;
            }
            var notification = Helper.GetGeofenceRandomMessage();
            lock (shown)
            {
                shown.Add(notification);
            }
        }
    }
}
