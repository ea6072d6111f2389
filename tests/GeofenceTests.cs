using System.Threading.Tasks;
using Caldeno.Example;
using Xunit;

namespace Caldeno.Tests
{
    /// <summary>
    /// Store notifications: the stores of Caldeno/Tiendas/stores.json, monitored while the
    /// remote-config flag enable_geofence_pesto is on.
    /// </summary>
    public class GeofenceTests : AppTest
    {
        public GeofenceTests(ApiFixture api) : base(api)
        {
        }

        // Store 1 notifies on entry, store 3 does not; the far point lies in no store.
        const double CentroLatitude = 19.4326, CentroLongitude = -99.1332;
        const double SurLatitude = 19.3467, SurLongitude = -99.1617;
        const double FarLatitude = 20.6597, FarLongitude = -103.3496;

        [Fact]
        public async Task Entering_a_monitored_store_gives_one_notification_while_the_flag_is_on()
        {
            AppHost.RemoteConfig.SetValue("enable_geofence_pesto", "true");
            await StartAsMemberAsync();
            await WaitFor(() => AppHost.Geofence.Regions.Count == 3);
            var before = AppHost.LocalNotification.Shown.Count;

            AppHost.Geofence.ReportLocation(FarLatitude, FarLongitude);
            AppHost.Geofence.ReportLocation(CentroLatitude, CentroLongitude);
            AppHost.Geofence.ReportLocation(CentroLatitude + 0.0005, CentroLongitude);
            Assert.Equal(before + 1, AppHost.LocalNotification.Shown.Count);

            // A store whose entry notification is off gives none.
            AppHost.Geofence.ReportLocation(SurLatitude, SurLongitude);
            Assert.Equal(before + 1, AppHost.LocalNotification.Shown.Count);
            AppHost.RemoteConfig.SetValue("enable_geofence_pesto", "false");
        }

        [Fact]
        public async Task With_the_flag_off_no_store_is_monitored()
        {
            AppHost.RemoteConfig.SetValue("enable_geofence_pesto", "false");
            await StartAsMemberAsync();
            await UI(() => App.LoadStores());
            var before = AppHost.LocalNotification.Shown.Count;

            AppHost.Geofence.ReportLocation(CentroLatitude, CentroLongitude);

            Assert.Empty(AppHost.Geofence.Regions);
            Assert.Equal(before, AppHost.LocalNotification.Shown.Count);
        }
    }
}
