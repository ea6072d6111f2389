/*
 * Push notification target categories with explicit values 1 through 16. No member is 0, so
 * default(PushNotificationCategory) names no category, and adding a member later does not renumber
 * the existing ones.
 */
namespace LanbeLia.Services
{
    public enum PushNotificationCategory
    {
        Home = 1,
        Popup = 2,
        Recetas = 3,
        Tips = 4,
        TuTop = 5,
        MisGustos = 6,
        TeSugiero = 7,
        TuInfo = 8,
        TuInfoListas = 9,
        TuInfoTuTop = 10,
        TuInfoTips = 11,
        TuInfoUser = 12,
        TuInfoConfig = 13,
        GeofencePesto = 14,
        Geofence = 15,
        RecetaDetalle = 16
    }
}
