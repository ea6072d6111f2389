/*
 * Store notifications driven from outside the app. The test sets the remote-config flag on
 * AppHost.RemoteConfig, starts a signed-in member and waits for the stores to appear in
 * AppHost.Geofence.Regions. It then reports positions and counts the entries added to
 * AppHost.LocalNotification.Shown. That record persists from test to test, so each test counts
 * from the size it had beforehand. Tests that turn the flag on switch it off again at their end.
 */
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Example;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using Xamarin.Forms;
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

        // Stores 1 and 2 notify on entry, store 3 does not.
        const double CentroLatitude = 19.4326, CentroLongitude = -99.1332;
        /// <summary>
        /// A second position, used as the second entry of the rotation test.
        /// </summary>
        const double NorteLatitude = 19.4840, NorteLongitude = -99.1470;
        /// <summary>
        /// The position of store 3.
        /// </summary>
        const double SurLatitude = 19.3467, SurLongitude = -99.1617;

        [Fact]
        public async Task Entering_a_monitored_store_gives_one_notification_while_the_flag_is_on()
        {
            // The flag is set before the app starts, so the stores are monitored from the start.
            AppHost.RemoteConfig.SetValue("enable_geofence_pesto", "true");
            await StartAsMemberAsync();
            await WaitFor(() => AppHost.Geofence.Regions.Count == 3);
            // The notification record keeps entries from earlier tests, so only the growth from
            // here is counted.
            var before = AppHost.LocalNotification.Shown.Count;

            AppHost.Geofence.ReportLocation(CentroLatitude, CentroLongitude);
            // A second position 0.0005 degrees away is still inside the same store, and it adds no
            // notification on top of the first.
            AppHost.Geofence.ReportLocation(CentroLatitude + 0.0005, CentroLongitude);
            Assert.Equal(before + 1, AppHost.LocalNotification.Shown.Count);

            // A store whose entry notification is off gives none.
            AppHost.Geofence.ReportLocation(SurLatitude, SurLongitude);
            Assert.Equal(before + 1, AppHost.LocalNotification.Shown.Count);
            AppHost.RemoteConfig.SetValue("enable_geofence_pesto", "false");
        }

        [Fact]
        public async Task Opening_a_store_notification_lands_where_its_category_says()
        {
            AppHost.RemoteConfig.SetValue("enable_geofence_pesto", "true");
            await StartAsMemberAsync();
            await WaitFor(() => AppHost.Geofence.Regions.Count == 3);

            // Three entries give the first three messages of the rotation: the pesto recipes
            // twice, then recipe 29.
            AppHost.Geofence.ReportLocation(CentroLatitude, CentroLongitude);
            AppHost.Geofence.ReportLocation(NorteLatitude, NorteLongitude);
            AppHost.Geofence.ReportLocation(CentroLatitude, CentroLongitude);
            // Only the three notifications added by these entries are kept.
            var shown = AppHost.LocalNotification.Shown.Skip(AppHost.LocalNotification.Shown.Count - 3).ToList();
            Assert.Equal(new[] { "14", "14", "16" }, shown.Select(n => n.Category));

            // The first notification, category "14", must open the recipes page filtered to
            // "SALSAS / Pesto", showing only its three pesto recipes.
            await UI(() => AppHost.OpenLocalNotification(shown[0]));
            await WaitFor(() => Shell.Current.CurrentPage is RecipesPage page && page.BindingContext is RecipesViewModel vm
                && vm.SelectedCatText == "SALSAS / Pesto" && vm.Recipes.Count == 3 && vm.Recipes.All(r => r.Name.Contains("pesto")));

            // The third notification, category "16", opens the detail page of a single recipe
            // instead.
            await UI(() => AppHost.OpenLocalNotification(shown[2]));
            await WaitFor(() => CurrentPage is RecipeDetailsPage page && ((RecipeDetailsViewModel)page.BindingContext).Name == "Pasta al pesto");
            AppHost.RemoteConfig.SetValue("enable_geofence_pesto", "false");
        }

        [Fact]
        public async Task With_the_flag_off_no_store_is_monitored()
        {
            AppHost.RemoteConfig.SetValue("enable_geofence_pesto", "false");
            await StartAsMemberAsync();
            // With the flag off there is no region to wait for, so the stores are loaded here
            // before the checks.
            await UI(() => App.LoadStores());
            var before = AppHost.LocalNotification.Shown.Count;

            AppHost.Geofence.ReportLocation(CentroLatitude, CentroLongitude);

            // Loading the stores with the flag off registers no region, so the reported position
            // gives no notification.
            Assert.Empty(AppHost.Geofence.Regions);
            Assert.Equal(before, AppHost.LocalNotification.Shown.Count);
        }

        [Fact]
        public async Task Quick_taps_on_the_photo_in_tu_info_send_the_hidden_test_notification()
        {
            AppHost.RemoteConfig.SetValue("enable_geofence_pesto", "true");
            await StartAsMemberAsync();
            // Region "3" being present shows the stores are loaded before the profile page is
            // opened.
            await WaitFor(() => AppHost.Geofence.Regions.ContainsKey("3"));
            await UI(() => Shell.Current.GoToAsync("//profile"));
            await WaitFor(() => Shell.Current.CurrentPage is YourInfoPage);
            var info = await UI(() => (YourInfoViewModel)Shell.Current.CurrentPage.BindingContext);
            var before = AppHost.LocalNotification.Shown.Count;

            // Ten quick taps; one more when the first comes over a second after the last tap seen.
            for (int i = 0; i < 11 && AppHost.LocalNotification.Shown.Count == before; i++)
            {
                // Each tap runs the photo's command on the main thread, as a tap on the phone
                // does.
                await UI(() => info.TapOnImageCommand.Execute(null));
            }

            // The taps give exactly one notification, whether it took ten taps or eleven.
            Assert.Equal(before + 1, AppHost.LocalNotification.Shown.Count);
            AppHost.RemoteConfig.SetValue("enable_geofence_pesto", "false");
        }
    }
}
