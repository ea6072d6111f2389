/*
 * Drives the tips tab and the tip details page through their view models and commands, then checks
 * the results against what the test API serves. ServerAsync queries that API directly with its own
 * HttpClient, bypassing the app. This gives the expected ids and the saved state to compare
 * against. OpenTipsAsync, OpenTipAsync and GoBackAsync move between pages and wait for each page
 * to appear. Some tests change shared state: catalog tip status, network access, thread culture or
 * Api.Down. Each restores it in a finally block so a failing assertion does not leave it changed.
 */
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Caldeno.Example;
using Caldeno.Models;
using Caldeno.Resx;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using Caldeno.Views.Navigation.Alerts;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Caldeno.Tests
{
    public class TipsTests : AppTest
    {
        /// <summary>
        /// One static client is shared by all tests in the class; ServerAsync disposes each request
        /// and response but never the client.
        /// </summary>
        static readonly HttpClient Http = new HttpClient();

        public TipsTests(ApiFixture api) : base(api)
        {
        }

        [Fact]
        public async Task The_tips_tab_lists_the_servers_tips_with_the_new_recipes_and_refreshes()
        {
            await StartAsMemberAsync();
            var tips = await OpenTipsAsync();

            // Ids keep the server's order, and Assert.Equal on lists compares order, so the tab
            // must list tips in the same order.
            var serverTips = (await ServerAsync("/api/tips")).AsArray().Select(t => t["id"].ToString()).ToList();
            // Without at least one tagged recipe, the recipe comparison below would pass on two
            // empty lists and prove nothing.
            var novedades = (await ServerAsync("/api/recetas?filter[tags][like]=Novedades")).AsArray().Select(r => r["id"].ToString()).ToList();
            Assert.NotEmpty(novedades);
            // The wait covers both the tip status and the recipe count, so neither list is
            // compared while it is still loading.
            await WaitFor(() => tips.ListTipsStatus == ListStatus.HasItems && tips.Recipes.Count == novedades.Count);
            Assert.Equal(serverTips, await UI(() => tips.Tips.Select(t => t.Id).ToList()));
            Assert.Equal(novedades, await UI(() => tips.Recipes.Select(r => r.Id).ToList()));

            await UI(() => tips.RefreshCommand.Execute(null));
            // IsRefreshing must drop back to false after the refresh, and the tips must come back
            // unchanged.
            await WaitFor(() => !tips.IsRefreshing && tips.ListTipsStatus == ListStatus.HasItems);
            Assert.Equal(serverTips, await UI(() => tips.Tips.Select(t => t.Id).ToList()));
        }

        [Fact]
        public async Task Without_tips_the_list_is_empty_and_offline_it_asks_for_a_reload_that_fills_it()
        {
            await StartAsMemberAsync();
            // The server has no published tip yet.
            foreach (var tip in Api.Store.Catalog.Tips)
                tip["status"] = "draft";
            // Assigned inside the try block; the code after the finally block only runs when that
            // assignment succeeded.
            TipsViewModel tips;
            try
            {
                tips = await OpenTipsAsync();
                await WaitFor(() => tips.ListTipsStatus == ListStatus.Empty);
            }
            finally
            {
                // Removing the status again makes the tips visible to the refresh further down and
                // to later tests sharing the fixture.
                foreach (var tip in Api.Store.Catalog.Tips)
                    tip.Remove("status");
            }

            try
            {
                // With no network, the refresh is expected to set Reload, show an AlertPage titled
                // with the internet message, end IsRefreshing, and keep the list empty.
                Connectivity.SetNetworkAccess(NetworkAccess.None);
                await UI(() => tips.RefreshCommand.Execute(null));
                await WaitFor(() => tips.ListTipsStatus == ListStatus.Reload && Popup<AlertPage>() != null && !tips.IsRefreshing);
                Assert.Equal(AppResources.InternetTitle, await UI(() => ((AlertViewModel)Popup<AlertPage>().BindingContext).Title));
                Assert.Empty(await UI(() => tips.Tips.ToList()));
            }
            finally
            {
                // Connectivity is process-wide, so access is restored even when an assertion above
                // fails.
                Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            }
            // Closes the offline alert before the online refresh, so no popup is left open for the
            // rest of the test.
            await UI(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync());
            await UI(() => tips.RefreshCommand.Execute(null));
            await WaitFor(() => tips.ListTipsStatus == ListStatus.HasItems && !tips.IsRefreshing);
            Assert.NotEmpty(await UI(() => tips.Tips.ToList()));
        }

        [Fact]
        public async Task A_tip_card_opens_the_tip_where_another_tip_and_a_recipe_open()
        {
            await StartAsMemberAsync();
            var tips = await OpenTipsAsync();
            var details = await OpenTipAsync(tips, "1");

            // The seed's tip 1 has three paragraphs and the ratings 4 and 5.
            Assert.Equal("1", await UI(() => details.Tip.Id));
            Assert.StartsWith("Corta la punta", await UI(() => details.TextPart1));
            Assert.EndsWith("Cambia el agua cada dos días.", await UI(() => details.TextPart2));
            // The related tips exclude the open tip, hence one fewer than the list; the rating
            // "4.5" is the average of 4 and 5, shown with one decimal.
            await WaitFor(() => details.Rating == "4.5" && details.Tips.Count == tips.Tips.Count - 1);
            Assert.DoesNotContain("1", await UI(() => details.Tips.Select(t => t.Id).ToList()));

            var other = await UI(() => details.Tips.First(t => t.Id == "6"));
            // Tapping a related tip swaps the content on the same view model instead of opening a
            // new page. Tip 1 then joins the related tips and tip 6 leaves them. A tip with no
            // ratings shows "0.0".
            await UI(() => details.OnTipTapCommand.Execute(other));
            Assert.Equal("6", await UI(() => details.Tip.Id));
            Assert.StartsWith("Usa mucha agua", await UI(() => details.TextPart1));
            await WaitFor(() => details.Rating == "0.0" && details.Tips.Any(t => t.Id == "1") && details.Tips.All(t => t.Id != "6"));

            // Related recipes arrive on their own, so the test waits for at least one before
            // tapping it.
            await WaitFor(() => details.Recipes.Count > 0);
            var recipe = await UI(() => details.Recipes.First());
            await UI(() => details.OnRecipeTapCommand.Execute(recipe));
            await WaitFor(() => CurrentPage is RecipeDetailsPage);
            Assert.Equal(recipe.Name, await UI(() => ((RecipeDetailsViewModel)CurrentPage.BindingContext).Name));
        }

        [Fact]
        public async Task A_member_rates_a_tip_and_sees_the_servers_new_average()
        {
            await StartAsMemberAsync();
            var tips = await OpenTipsAsync();
            // On a phone whose language writes a decimal comma, the server's "4.5" still reads 4.5.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("es-ES");
            TipDetailsViewModel details;
            try
            {
                details = await OpenTipAsync(tips, "1");
                await WaitFor(() => details.Rating == "4.5");
            }
            finally
            {
                CultureInfo.DefaultThreadCurrentCulture = null;
            }

            // The rating and the read of MyRating happen in one UI call, so "3" shows that
            // MyRating is set before the server answers.
            Assert.Equal("3", await UI(() => { details.RateTipCommand.Execute("3"); return details.MyRating; }));
            // The test treats a cleared token source on the tip as the rating send having
            // finished.
            await WaitFor(() => details.Tip.RatingCancellationTokenSource == null);

            // Back on the list, a refresh brings the average of 4, 5 and 3.
            await GoBackAsync();
            await UI(() => tips.RefreshCommand.Execute(null));
            // The list shows the average without decimals: (4 + 5 + 3) / 3 = 4 gives "4", while
            // the details page below shows "4.0".
            await WaitFor(() => !tips.IsRefreshing && tips.Tips.Single(t => t.Id == "1").CalificacionPromedio == "4");

            details = await OpenTipAsync(tips, "1");
            await WaitFor(() => details.Rating == "4.0" && details.MyRating == "3");
        }

        [Fact]
        public async Task A_guest_who_rates_or_saves_a_tip_is_asked_to_log_in_or_register()
        {
            await StartAppAsync();
            // Entering as a guest skips the login, so the details page belongs to a user without
            // an account.
            await UI(() => ((LoginViewModel)CurrentPage.BindingContext).OnLoginGuestCommand.Execute(null));
            await WaitFor(() => CurrentPage is HomePage);
            var details = await OpenTipAsync(await OpenTipsAsync(), "2");

            await UI(() => details.RateTipCommand.Execute("4"));
            await WaitFor(() => Popup<LoginOrRegisterPopupPage>() != null);
            // The guest's tap must not change MyRating; it stays "0" while the login-or-register
            // popup is shown.
            Assert.Equal("0", await UI(() => details.MyRating));
            await UI(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync());

            await UI(() => details.OnFavoriteTipCommand.Execute(null));
            await WaitFor(() => Popup<LoginOrRegisterPopupPage>() != null);
            // For a guest the save goes to the same login popup, never to the save popup.
            Assert.Null(await UI(() => Popup<AddToTipsPopupPage>()));
        }

        [Fact]
        public async Task A_member_saves_a_tip_to_tus_tips()
        {
            await StartAsMemberAsync();
            var details = await OpenTipAsync(await OpenTipsAsync(), "3");

            await UI(() => details.OnFavoriteTipCommand.Execute(null));
            await WaitFor(() => Popup<AddToTipsPopupPage>() != null);
            await UI(() => ((AddToTipsPopupViewModel)Popup<AddToTipsPopupPage>().BindingContext).AddToTipsCommand.Execute(null));

            await WaitFor(() => Popup<AddToTipsPopupPage>() == null);
            // asMember sends the member's bearer token, so the server returns that member's
            // favourites: exactly tip 3.
            var saved = (await ServerAsync("/tips-favoritos", asMember: true))["data"].AsArray();
            Assert.Equal(new[] { "3" }, saved.Select(f => f["tip"]["id"].ToString()).ToArray());
        }

        [Fact]
        public async Task While_the_server_fails_a_rating_rolls_back_and_saving_shows_an_error()
        {
            await StartAsMemberAsync();
            var tips = await OpenTipsAsync();
            var details = await OpenTipAsync(tips, "4");
            await UI(() => details.RateTipCommand.Execute("5"));
            await WaitFor(() => details.Tip.RatingCancellationTokenSource == null);
            await GoBackAsync();
            // Reopening tip 4 shows that the rating of 5 was saved and is loaded back into
            // MyRating.
            details = await OpenTipAsync(tips, "4");
            await WaitFor(() => details.MyRating == "5");
            try
            {
                // While Api.Down is set, "2" shows at once and then rolls back to the last saved
                // "5".
                Api.Down = true;
                Assert.Equal("2", await UI(() => { details.RateTipCommand.Execute("2"); return details.MyRating; }));
                await WaitFor(() => details.MyRating == "5");

                await UI(() => details.OnFavoriteTipCommand.Execute(null));
                await WaitFor(() => Popup<AddToTipsPopupPage>() != null);
                var save = await UI(() => (AddToTipsPopupViewModel)Popup<AddToTipsPopupPage>().BindingContext);
                await UI(() => save.AddToTipsCommand.Execute(null));
                // After the failed save, the save popup stays open with saving enabled again,
                // under an alert titled "Lo sentimos".
                await WaitFor(() => Popup<AlertPage>() != null && save.IsSaveEnabled);
                Assert.Equal("Lo sentimos", await UI(() => ((AlertViewModel)Popup<AlertPage>().BindingContext).Title));
                Assert.NotNull(await UI(() => Popup<AddToTipsPopupPage>()));
            }
            finally
            {
                // Restored in finally so the server checks below, and later tests, reach a working
                // API.
                Api.Down = false;
            }
            // With the API back, the server still holds 5 for tip 4 and no saved tip, so neither
            // failed call left a trace.
            var rating = (await ServerAsync("/calificacion-tip/4", asMember: true))["data"].AsArray().Single();
            Assert.Equal("5", rating["calificacion"].ToString());
            Assert.Empty((await ServerAsync("/tips-favoritos", asMember: true))["data"].AsArray());
        }

        [Fact]
        public async Task Sharing_a_tip_hands_its_link_to_the_share_sheet()
        {
            await StartAsMemberAsync();
            var details = await OpenTipAsync(await OpenTipsAsync(), "5");

            await UI(() => details.OnShareCommand.Execute(null));

            // The last recorded share request holds the tip's link as Uri and its name within the
            // title.
            var shared = Share.Requests.Last();
            Assert.Equal("https://www.recetario.example/tips/congelar-caldos", shared.Uri);
            Assert.Contains("Congelar caldos caseros", shared.Title);
        }

        /// <summary>
        /// The tips tab of the tab bar.
        /// </summary>
        async Task<TipsViewModel> OpenTipsAsync()
        {
            // Uses the first TabBarView on the current page and runs its tap command with the tips
            // tab id.
            await UI(() => ((TabBarViewModel)CurrentPage.Descendants().OfType<TabBarView>().First().BindingContext)
                .TapOnTabIten.Execute(AppResources.TabIdTips));
            await WaitFor(() => Shell.Current.CurrentPage is TipsPage);
            return await UI(() => (TipsViewModel)Shell.Current.CurrentPage.BindingContext);
        }

        /// <summary>
        /// The back button of the page's navigation bar.
        /// </summary>
        async Task GoBackAsync()
        {
            // Runs the command of the navigation bar's "backButton" image button. The wait then
            // expects TipsPage, so this only suits pages opened from the tips list.
            await UI(() => ((ImageButton)CurrentPage.Descendants().OfType<NavigationBarView>().First().FindByName("backButton")).Command.Execute(null));
            await WaitFor(() => CurrentPage is TipsPage);
        }

        async Task<TipDetailsViewModel> OpenTipAsync(TipsViewModel tips, string id)
        {
            // The list must have items first, since Single over Tips throws when the id is missing
            // or appears twice.
            await WaitFor(() => tips.ListTipsStatus == ListStatus.HasItems);
            await UI(() => tips.OnTipTapCommand.Execute(tips.Tips.Single(t => t.Id == id)));
            await WaitFor(() => CurrentPage is TipDetailsPage);
            return await UI(() => (TipDetailsViewModel)CurrentPage.BindingContext);
        }

        /// <summary>
        /// What the REST replacement answers, as the signed-in member when asked.
        /// </summary>
        async Task<JsonNode> ServerAsync(string path, bool asMember = false)
        {
            // GET on the fixture's base URL plus the given path, which may carry a query string.
            using var request = new HttpRequestMessage(HttpMethod.Get, Api.BaseUrl + path);
            if (asMember)
            {
                // The member's current id token from AppHost.Auth goes in as a bearer token, so
                // member-only paths answer for that member.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await AppHost.Auth.GetCurrentUserIdToken());
            }
            using var response = await Http.SendAsync(request);
            // Any non-success status throws here, so a failing server fails the test instead of
            // yielding a body.
            response.EnsureSuccessStatusCode();
            return JsonNode.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
