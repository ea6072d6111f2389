/*
 * Feeds push notifications into the app as the platform would deliver them, then checks where the
 * app goes. AppHost.OnNewIntent takes a string map like a tapped notification's launch data.
 * Push.OpenNotification takes a tapped notification, and Push.ReceiveNotification one that arrives
 * while the app is in front. Each test then waits on the shell's route, its current page or a
 * popup. The last test follows the push token's topic subscriptions from sign-in to logout.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Example;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using Caldeno.Views.Navigation.Alerts;
using LanbeLia.Helpers;
using Xamarin.Forms;
using Xunit;

namespace Caldeno.Tests
{
    public class PushTests : AppTest
    {
        public PushTests(ApiFixture api) : base(api)
        {
        }

        /// <summary>
        /// Reads shell state, so it is called through UI or inside WaitFor.
        /// </summary>
        static string Location() => Shell.Current.CurrentState.Location.OriginalString;

        [Fact]
        public async Task A_tapped_push_for_a_recipe_opens_its_details()
        {
            await StartAsMemberAsync();

            await UI(() => AppHost.OnNewIntent(new Dictionary<string, string>
            {
                ["category"] = "16",
                ["itemid"] = "29",
                ["title"] = "Receta de la semana",
                ["message"] = "Prueba la pasta al pesto"
            }));

            // Category "16" with an item id opens that recipe's details; matching the name
            // confirms that the right item was looked up.
            await WaitFor(() => CurrentPage is RecipeDetailsPage page && ((RecipeDetailsViewModel)page.BindingContext).Name == "Pasta al pesto");
            // Found by its id, the recipe's details are all there.
            var details = await UI(() => (RecipeDetailsViewModel)CurrentPage.BindingContext);
            // The lists fill after the name does. Waiting on all three shows the whole recipe was
            // fetched by its id, not just the text carried in the push.
            await WaitFor(() => details.Ingredients.Count > 0 && details.Steps.Count > 0 && details.Tags.Count > 0);
        }

        [Fact]
        public async Task A_push_for_a_section_received_in_the_foreground_opens_its_route_and_shows_its_alert()
        {
            await StartAsMemberAsync();
            // Marks notification "41" as shown, so the test can later check that handling the
            // foreground push removed it from the notification centre.
            AppHost.NotificationCenter.Show("41");

            await UI(() => AppHost.Push.ReceiveNotification(new Dictionary<string, object>
            {
                ["category"] = "4",
                ["ID"] = "41",
                ["title"] = "Tips nuevos",
                ["body"] = "Mira los tips de la semana",
                ["iconnumber"] = "3"
            }));

            // Category "4" routes to the tips section. A foreground push also raises the in-app
            // alert, so the wait covers the route, the page and the popup together.
            await WaitFor(() => Location() == "//tips" && Shell.Current.CurrentPage is TipsPage && Popup<AlertPage>() != null);
            var alert = await UI(() => (AlertViewModel)Popup<AlertPage>().BindingContext);
            Assert.Equal("Tips nuevos", alert.Title);
            Assert.Equal("Mira los tips de la semana", alert.Text);
            // The push's "iconnumber" value "3" becomes the app's badge count.
            Assert.Equal(3, await UI(() => AppMobileSettings.IconNotificationBadge));
            // The push's "ID" matched the notification shown earlier, so handling it took that
            // notification off the shown list.
            Assert.DoesNotContain("41", AppHost.NotificationCenter.Shown);
        }

        [Fact]
        public async Task A_tapped_push_opens_the_section_its_category_names()
        {
            await StartAsMemberAsync();
            // Each row pairs a category code with the route and page it must open. The list ends
            // on "1" so the shell returns home.
            var sections = new (string Category, string Route, System.Type Page)[]
            {
                ("3", "//recipes", typeof(RecipesPage)),
                ("5", "//favorites", typeof(FavoritesPage)),
                ("6", "//mytastes", typeof(MisGustosPage)),
                ("7", "//suggest", typeof(WizardPage)),
                ("8", "//profile", typeof(YourInfoPage)),
                ("13", "//cofig", typeof(SettingsPage)),
                ("1", "//home", typeof(HomePage))
            };

            foreach (var section in sections)
            {
                await UI(() => AppHost.Push.OpenNotification(new Dictionary<string, object> { ["category"] = section.Category }));
                // The route and the page type are checked together, so a route change that shows
                // the wrong page fails.
                await WaitFor(() => Location() == section.Route && section.Page.IsInstanceOfType(Shell.Current.CurrentPage));
            }
        }

        [Fact]
        public async Task A_guests_push_does_nothing()
        {
            await StartAppAsync();
            await UI(() => ((LoginViewModel)CurrentPage.BindingContext).OnLoginGuestCommand.Execute(null));
            await WaitFor(() => Application.Current.MainPage is AppShellGuest && Shell.Current.CurrentPage is HomePage);

            // Both delivery paths are tried for a guest, and neither may leave home.
            await UI(() => AppHost.Push.OpenNotification(new Dictionary<string, object> { ["category"] = "4" }));
            await UI(() => AppHost.OnNewIntent(new Dictionary<string, string> { ["category"] = "16", ["itemid"] = "29", ["message"] = "Prueba la pasta al pesto" }));
            // The empty UI call is one more round trip to the main thread before the route is
            // read.
            await UI(() => { });

            Assert.Equal("//home", await UI(Location));
            Assert.IsType<HomePage>(await UI(() => CurrentPage));
        }

        [Fact]
        public async Task A_foreground_push_without_body_is_dropped()
        {
            await StartAsMemberAsync();

            // This push has a title but no body, so it is dropped and the app stays on home.
            await UI(() => AppHost.Push.ReceiveNotification(new Dictionary<string, object> { ["category"] = "4", ["title"] = "Tips nuevos" }));
            await UI(() => { });

            Assert.Equal("//home", await UI(Location));
            Assert.IsType<HomePage>(await UI(() => CurrentPage));
        }

        [Fact]
        public async Task The_token_joins_the_general_topics_and_the_member_topic_lasts_until_logout()
        {
            await StartAsMemberAsync();
            // The member's topic is "caldeno_" followed by the user's id.
            var userTopic = "caldeno_" + AppHost.Auth.CurrentUserId;

            await WaitFor(() => AppHost.Push.SubscribedTopics.Contains(userTopic));
            // Assert.Equal compares the whole sequence in order: the general topic, the platform
            // topic, then the member's topic.
            Assert.Equal(new[] { "caldeno_general", "caldeno_android", userTopic }, AppHost.Push.SubscribedTopics);
            // The token held by the push service is also stored in the app's settings.
            Assert.Equal(AppHost.Push.Token, await UI(() => AppMobileSettings.DeviceToken));

            // Menu command "0" logs out, as the wait for the login page shows.
            await UI(() => ((AppShellViewModel)Shell.Current.BindingContext).MenuCommand.Execute("0"));
            await WaitFor(() => Shell.Current.CurrentPage is LoginPage);
            // Logout drops only the member's topic and keeps the two general ones.
            Assert.Equal(new[] { "caldeno_general", "caldeno_android" }, AppHost.Push.SubscribedTopics);
        }
    }
}
