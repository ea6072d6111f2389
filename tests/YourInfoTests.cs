/*
 * Checks the Tu info profile page through its view model and through taps on its views. Each test
 * seeds the member's server data by running SessionManager calls in the callback given to
 * StartWithAccountAsync. It then reads the counters and the tab selected by TabSelectCommand. The
 * string tab ids used here are "2" for TOP lists, "3" for favourite recipes and "4" for saved
 * tips. Deletions go through the page's own views: the red X of a chip, confirmed in a
 * NativeAlerts capture, or the ELIMINAR label on a tip card. Where the item was already removed on
 * the server, the tests check that the page keeps or restores it.
 */
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Models;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using LanbeLia.Services;
using Xamarin.Forms;
using Xunit;

namespace Caldeno.Tests
{
    public class YourInfoTests : MemberTest
    {
        public YourInfoTests(ApiFixture api) : base(api)
        {
        }

        [Fact]
        public async Task Tu_info_shows_the_name_the_counters_and_the_four_tabs_from_the_server()
        {
            await StartWithAccountAsync(async () =>
            {
                await SessionManager.Instance.SaveMyTastes("18", "99", "0", "240", "", "", "", "");
                // Seeds one favourite recipe (20), a TOP list "cena" holding recipe 21, and saved
                // tip 3.
                await SessionManager.Instance.AgregarFav("20");
                var list = await SessionManager.Instance.CrearListaTop("cena");
                await SessionManager.Instance.AgregarRecetaAListaTop(list.SuccessResponse.Data.Id, "21");
                await SessionManager.Instance.AddTipFavs("3");
            });

            var info = await OpenYourInfoAsync();
            // The test expects the favourites count "2" although only recipe 20 was marked; the
            // favourites tab below lists 20 and 21, so the TOP list's recipe counts too.
            await WaitFor(() => info.UserName == "Ana" && info.NumberLists == "1" && info.NumberFavs == "2" && info.NumberTips == "1");
            // The first load shows the "para ti" recipes; the lists tab is chosen after it.
            await WaitFor(() => info.RecipeListStatus == ListStatus.Completed && !info.IsloadingListsTops);
            // The first tab holds only recipe items, never tips.
            Assert.True(await UI(() => info.List.Count > 0 && info.List.All(i => i.IsRecipe)));

            await UI(() => info.TabSelectCommand.Execute("2"));
            // The lists tab shows one chip, "cena", with its single recipe 21 in List.
            await WaitFor(() => info.ShowLists && info.TopsList1.Count == 1 && info.List.Count == 1);
            Assert.Equal("cena", await UI(() => info.TopsList1.Single().Name));
            Assert.Equal("21", await UI(() => info.List.Single().Recipe.Id));
            // Back on Tu info, the chosen lists tab loads again once the page's own reload is over.
            await GoToAsync<HomePage>("//home");
            var page = await GoToAsync<YourInfoPage>("//profile");
            // The same view model instance is bound again after navigation, which is why the
            // chosen lists tab survives.
            Assert.Same(info, await UI(() => page.BindingContext));
            await WaitFor(() => info.RecipeListStatus == ListStatus.Completed && info.List.Count == 1 && !info.IsloadingListsTops);

            await UI(() => info.TabSelectCommand.Execute("3"));
            // ShowLists turns off outside the lists tab; the favourites compare ids sorted, so
            // their order does not matter.
            await WaitFor(() => !info.ShowLists && info.RecipeListStatus == ListStatus.Completed && info.List.Count == 2);
            Assert.Equal(new[] { "20", "21" }, await UI(() => info.List.Select(i => i.Recipe.Id).OrderBy(id => id).ToArray()));

            await UI(() => info.TabSelectCommand.Execute("4"));
            // In the tips tab, items are tips rather than recipes, here the single saved tip 3.
            await WaitFor(() => info.RecipeListStatus == ListStatus.Completed && info.List.Count == 1 && !info.List[0].IsRecipe);
            Assert.Equal("Picar cebolla sin llorar", await UI(() => info.List.Single().Tip.Title));
        }

        [Fact]
        public async Task A_TOP_list_is_deleted_from_its_chip_after_the_confirmation()
        {
            await StartWithAccountAsync(async () =>
            {
                await SessionManager.Instance.CrearListaTop("cena");
                await SessionManager.Instance.CrearListaTop("postres");
            });
            var info = await OpenListsTabAsync(2);

            // Native alerts are captured only inside this using block; each alert is answered with
            // SetResult.
            using (var alerts = new NativeAlerts())
            {
                await UI(() => Tap(DeleteMark("cena")));
                await WaitFor(() => alerts.Last != null);
                Assert.Equal("Quitar Lista Top", alerts.Last.Title);
                // Answering false cancels, so the server and AllTagsList must still hold both
                // lists.
                alerts.Last.SetResult(false);
                // Kept so the wait after the second tap can recognize the new alert by reference.
                var cancelled = alerts.Last;
                Assert.Equal(2, (await SessionManager.Instance.ListasTop()).SuccessResponse.Data.Count);
                Assert.Equal(2, await UI(() => info.AllTagsList.Count));

                await UI(() => Tap(DeleteMark("cena")));
                await WaitFor(() => alerts.Last != cancelled);
                alerts.Last.SetResult(true);
            }

            // After confirming, "postres" is left alone in the first chip row, the second row is
            // empty, and the lists counter drops to "1".
            await WaitFor(() => info.TopsList1.Count == 1 && info.TopsList1[0].Name == "postres" && info.TopsList2.Count == 0);
            Assert.Equal("1", await UI(() => info.NumberLists));
            Assert.Equal("postres", (await SessionManager.Instance.ListasTop()).SuccessResponse.Data.Single().Nombre);
        }

        [Fact]
        public async Task A_TOP_list_the_server_cannot_delete_comes_back()
        {
            await StartWithAccountAsync(async () =>
            {
                await SessionManager.Instance.CrearListaTop("cena");
                await SessionManager.Instance.CrearListaTop("postres");
            });
            var info = await OpenListsTabAsync(2);
            // Deleted meanwhile from another phone: the server no longer knows it.
            var cena = await UI(() => info.AllTagsList.Single(l => l.Name == "cena"));
            // Deleting "cena" on the server first makes the app's own delete fail afterwards.
            Assert.True((await SessionManager.Instance.EliminarListaTop(cena.Id)).IsSuccess);

            using (var alerts = new NativeAlerts())
            {
                await UI(() => Tap(DeleteMark("cena")));
                await WaitFor(() => alerts.Last != null);
                alerts.Last.SetResult(true);
            }

            // After the failed delete, "cena" is back in AllTagsList, in the second chip row, and
            // the counter stays "2".
            await WaitFor(() => info.AllTagsList.Count == 2 && info.TopsList2.Any(l => l.Name == "cena"));
            Assert.Equal("2", await UI(() => info.NumberLists));
        }

        [Fact]
        public async Task A_tip_is_removed_from_Tus_tips_with_its_card()
        {
            await StartWithAccountAsync(async () =>
            {
                await SessionManager.Instance.AddTipFavs("1");
                await SessionManager.Instance.AddTipFavs("2");
            });
            var info = await OpenTipsTabAsync(2);

            await UI(() => TapDeleteOnTipCard(info, "1"));

            // Both the card list and the tips counter must drop to one after the removal.
            await WaitFor(() => info.List.Count == 1 && info.NumberTips == "1");
            Assert.Equal("2", await UI(() => info.List.Single().Tip.Id));
            Assert.Equal("2", (await SessionManager.Instance.TipsFavs()).SuccessResponse.Data.Single().Tip.Id);
        }

        [Fact]
        public async Task A_tip_the_server_cannot_remove_stays_and_gives_its_alert()
        {
            await StartWithAccountAsync(() => SessionManager.Instance.AddTipFavs("1"));
            var info = await OpenTipsTabAsync(1);
            // Removed meanwhile from another phone: the server no longer keeps it.
            Assert.True((await SessionManager.Instance.RemoveTipFavs(await UI(() => info.List.Single().Tip.IdFavorite))).IsSuccess);

            await UI(() => TapDeleteOnTipCard(info, "1"));

            // The failed removal raises this alert; the card and the counter stay at one.
            await CloseAlertAsync("Eliminar tip", "Lo sentimos no se pudo eliminar el tip, por favor intentelo más tarde.");
            Assert.Equal((1, "1"), await UI(() => (info.List.Count, info.NumberTips)));
        }

        static async Task<YourInfoViewModel> OpenYourInfoAsync()
        {
            // "//profile" is an absolute Shell route to the Tu info page; its binding context is
            // the view model.
            var page = await GoToAsync<YourInfoPage>("//profile");
            return await UI(() => (YourInfoViewModel)page.BindingContext);
        }

        static async Task<YourInfoViewModel> OpenTipsTabAsync(int tips)
        {
            var info = await OpenYourInfoAsync();
            await UI(() => info.TabSelectCommand.Execute("4"));
            // Needs at least one saved tip, since List[0] is read to check the items are tips.
            await WaitFor(() => info.RecipeListStatus == ListStatus.Completed && info.List.Count == tips && !info.List[0].IsRecipe);
            return info;
        }

        /// <summary>
        /// "ELIMINAR" on the card the grid shows for the tip.
        /// </summary>
        static void TapDeleteOnTipCard(YourInfoViewModel info, string tipId)
        {
            var grid = (CollectionView)CurrentPage.FindByName("grid");
            // ItemView finds the view the grid built for that tip's item; Single throws if the tip
            // is missing or listed twice.
            var card = ItemView(grid, info.List.Single(i => i.Tip.Id == tipId));
            // The tap goes to the label's parent, the container around the ELIMINAR text.
            Tap((View)card.Descendants().OfType<Label>().Single(l => l.Text == "ELIMINAR").Parent);
        }

        static async Task<YourInfoViewModel> OpenListsTabAsync(int lists)
        {
            var info = await OpenYourInfoAsync();
            // The first load may end with recipes or with none; either way it must be over before
            // the lists tab is chosen.
            await WaitFor(() => info.RecipeListStatus == ListStatus.Completed || info.RecipeListStatus == ListStatus.Empty);
            await UI(() => info.TabSelectCommand.Execute("2"));
            // The chips are rebuilt in the background until the first load has finished.
            await WaitFor(() => info.ShowLists && info.TopsList1.Count + info.TopsList2.Count == lists && !info.IsloadingListsTops);
            return info;
        }

        /// <summary>
        /// The red X of a TOP list chip on the shown Tu info page.
        /// </summary>
        static View DeleteMark(string listName)
        {
            // A chip is a Grid bound to the named ListTop whose parent is a StackLayout; First
            // takes the first match when the name repeats.
            var chip = CurrentPage.Descendants().OfType<Grid>()
                .First(g => g.BindingContext is ListTop top && top.Name == listName && g.Parent is StackLayout);
            // Single throws unless the chip has exactly one "X" label.
            return chip.Children.OfType<Label>().Single(l => l.Text == "X");
        }
    }
}
