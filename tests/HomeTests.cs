/*
 * Drives the home page and the tab bar through their view models on a running shell, for a
 * signed-in member and for a guest. Each test starts the app and runs commands on the main thread
 * through UI. Loads and navigation finish asynchronously, so each test then polls with WaitFor
 * until the current page or the home lists reach the state it checks. The Home helper reads the
 * view model from whatever page is current, so it works only while the home page is showing.
 */
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Models;
using Caldeno.Resx;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using Caldeno.Views.Navigation.Alerts;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Caldeno.Tests
{
    public class HomeTests : AppTest
    {
        public HomeTests(ApiFixture api) : base(api)
        {
        }

        /// <summary>
        /// Casts the current page's binding context with a hard cast, so it throws an
        /// InvalidCastException if another page is current; callers use it only once home is known
        /// to be showing.
        /// </summary>
        static HomeViewModel Home() => (HomeViewModel)Shell.Current.CurrentPage.BindingContext;

        [Fact]
        public async Task A_member_home_shows_the_servers_lists()
        {
            await StartAsMemberAsync();

            // All four lists load separately, so the test waits until every one has items before
            // it reads them; asserting after only one had filled would race the others.
            await WaitFor(() => Home().RecipesList2.Count > 0 && Home().RecipesList3.Count > 0 && Home().Tips.Count > 0 && Home().Brands.Count > 0);
            var home = await UI(Home);
            Assert.True(home.IsNotGuest);
            // Assert.All requires every recipe in RecipesList2 to carry the tag, so one untagged
            // recipe fails the test; RecipesList3 is held to the same rule with its own tag.
            Assert.All(home.RecipesList2, r => Assert.Contains("Novedades", r.Tags));
            Assert.All(home.RecipesList3, r => Assert.Contains("Tendencia", r.Tags));
            Assert.False(string.IsNullOrEmpty(home.Frase));
            Assert.NotEmpty(home.BannerItems);
        }

        [Fact]
        public async Task A_guest_home_has_no_para_ti_and_the_tab_bar_keeps_the_guest_out_of_favourites()
        {
            await StartAppAsync();
            await UI(() => ((LoginViewModel)Shell.Current.CurrentPage.BindingContext).OnLoginGuestCommand.Execute(null));
            // Tips having items is taken as the sign that the guest home has loaded, so the reads
            // below don't see a half-built view model.
            await WaitFor(() => Shell.Current.CurrentPage is HomePage && Home().Tips.Count > 0);

            Assert.False(await UI(() => Home().IsNotGuest));
            // A guest gets no personal list, so RecipesList1 stays empty while the other lists
            // fill.
            Assert.Empty(await UI(() => Home().RecipesList1));

            var tabBar = await UI(() => new TabBarViewModel());
            // Favourites and then profile are tapped. If either tap were let through for a guest,
            // the route would no longer be home.
            await UI(() => tabBar.TapOnTabIten.Execute(AppResources.TabIdFavs));
            await UI(() => tabBar.TapOnTabIten.Execute(AppResources.TabIdProfile));
            // A refused tap changes nothing, so there is nothing to wait for; the fixed delay
            // gives any navigation time to happen before the location is read.
            await Task.Delay(300);
            Assert.Equal("//home", await UI(() => Shell.Current.CurrentState.Location.OriginalString));
        }

        [Fact]
        public async Task The_tab_bar_moves_between_sections_and_opens_search()
        {
            await StartAsMemberAsync();
            var tabBar = await UI(() => new TabBarViewModel());

            await UI(() => tabBar.TapOnTabIten.Execute(AppResources.TabIdTips));
            // The route and the page type are checked together, and the tab bar's CurrentTab must
            // follow the tap.
            await WaitFor(() => Shell.Current.CurrentState.Location.OriginalString == "//tips" && Shell.Current.CurrentPage is TipsPage);
            Assert.Equal(Tabs.Tips, await UI(() => tabBar.CurrentTab));

            await UI(() => tabBar.TapOnTabIten.Execute(AppResources.TabIdSuggest));
            await WaitFor(() => Shell.Current.CurrentPage is WizardPage);

            await UI(() => tabBar.TapOnTabIten.Execute(AppResources.TabIdHome));
            await WaitFor(() => Shell.Current.CurrentPage is HomePage);

            await UI(() => tabBar.TapOnTabIten.Execute(AppResources.TabIdSearch));
            // Search opens as a popup, not as a shell route, so the test looks for the popup and
            // the current tab instead of the location.
            await WaitFor(() => Popup<SearchPopupPage>() != null);
            Assert.Equal(Tabs.Search, await UI(() => tabBar.CurrentTab));
        }

        [Fact]
        public async Task The_home_search_box_opens_the_servers_matches_and_ignores_blank_text()
        {
            await StartAsMemberAsync();

            // Text that is only spaces must not start a search. With no navigation to wait for, a
            // short delay passes before the test checks that home is still current.
            await UI(() => { Home().SearchRecipe = "  "; Home().SearchCommand.Execute(null); });
            await Task.Delay(200);
            Assert.IsType<HomePage>(await UI(() => Shell.Current.CurrentPage));

            await UI(() => { Home().SearchRecipe = "pesto"; Home().SearchCommand.Execute(null); });
            // The wait covers both the page type and a non-empty result list, because the results
            // load after the page appears.
            await WaitFor(() => Shell.Current.CurrentPage is SearchResultRecipesPage page
                && ((SearchResultRecipesViewModel)page.BindingContext).Recipes.Count > 0);
            var found = await UI(() => ((SearchResultRecipesViewModel)Shell.Current.CurrentPage.BindingContext).Recipes.ToList());
            // Each name is lowered before the check, so a name such as "Pasta al Pesto" still
            // counts as a match for "pesto".
            Assert.All(found, r => Assert.Contains("pesto", r.Name.ToLowerInvariant()));
        }

        [Fact]
        public async Task Pull_to_refresh_reloads_the_home()
        {
            await StartAsMemberAsync();
            await WaitFor(() => Home().Tips.Count > 0 && !Home().IsBusy);
            var home = await UI(Home);
            int tipChanges = 0;
            // Every change raised by the Tips collection is counted, so the refresh must actually
            // replace or alter the list for the wait below to pass.
            home.Tips.CollectionChanged += (sender, e) => tipChanges++;

            await UI(() => home.RefreshCommand.Execute(null));
            // IsRefreshing going back to false and Tips holding items show the reload finished
            // with data, not just that it started.
            await WaitFor(() => tipChanges > 0 && !home.IsRefreshing && home.Tips.Count > 0);
        }
    }
}
