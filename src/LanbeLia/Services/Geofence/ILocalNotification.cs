/*
 * Contract for showing a notification built from a Plugin.Geofence result.
 */
using Plugin.Geofence;

namespace LanbeLia.Services.Geofence
{
    public interface ILocalNotification
    {
        void ShowGeofenceNotification(GeofenceResult result);
    }
}
