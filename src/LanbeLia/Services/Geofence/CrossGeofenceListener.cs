/*
 * Raises local notifications when the device enters a geofenced region, limiting repeats for the
 * same region. LocalNotification resolves the platform notifier through DependencyService on first
 * use and keeps it once found.
 */
using Caldeno;
using LanbeLia.Models;
using Plugin.Geofence;
using System;

namespace LanbeLia.Services.Geofence
{
    public class CrossGeofenceListener : IGeofenceListener
    {
        public static int x;

        public void OnAppStarted()
        {
        }

        public void OnError(string error)
        {
        }

        public void OnLocationChanged(GeofenceLocation location)
        {
        }

        public void OnMonitoringStarted(string identifier)
        {
        }

        public void OnMonitoringStopped()
        {
        }

        public void OnMonitoringStopped(string identifier)
        {
        }

        public void OnRegionStateChanged(GeofenceResult result)
        {
            if (result.Transition != GeofenceTransition.Entered)
                return;

            // Looks up the plugin's stored result for the same region id so the two can be
            // compared.
            var lastResult = CrossGeofence.Current.GeofenceResults[result.RegionId];

            // When both exit times match, the notification is shown at once and the time check
            // below is skipped.
            if (result.LastExitTime == lastResult.LastExitTime)
            {
                LocalNotification.Instance.ShowGeofenceNotification(result);
                return;
            }

            // Otherwise repeat entries are limited by the time since the last entry: 61 minutes
            // notifies, while exactly 60 or 45 does not, because the comparison is strictly
            // greater.
            if (lastResult.SinceLastEntry > TimeSpan.FromMinutes(60))
            {
                LocalNotification.Instance.ShowGeofenceNotification(result);
            }
        }
    }

    public static class LocalNotification
    {
        #region Instance
        
        static ILocalNotification _instance;
        public static ILocalNotification Instance
            
            => _instance ?? (_instance = Xamarin.Forms.DependencyService.Get<ILocalNotification>());

        #endregion
    }
}
