/*
 * Two tests of the favourites screen of a signed-in member. Each one puts favourites and TOP lists
 * on the server through SessionManager. It then opens the page through Shell and drives
 * FavoritesViewModel and its views on the main thread. Every state change is read back with
 * WaitFor, since loads and popups finish asynchronously. The first test filters the screen by a
 * TOP list chosen in the list-choosing popup. The second removes the last favourite with its
 * heart, then chooses a TOP list that was made after the page had loaded.
 */
using System.Linq;
using System.Threading.Tasks;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using Caldeno.Views.Navigation.Alerts;
using LanbeLia.Services;
using Xamarin.Forms;
using Xunit;

namespace Caldeno.Tests
{
    public class FavoritesTests : MemberTest
    {
        public FavoritesTests(ApiFixture api) : base(api)
        {
        }

        [Fact]
        public async Task Favourites_are_listed_and_a_TOP_list_chosen_in_Cambiar_lista_filters_them()
        {
            await StartWithAccountAsync(async () =>
            {
                // The setup stores favourites 20 and 21, plus a TOP list named "cena" that holds
                // recipe 22 but does not mark it as a favourite.
                await SessionManager.Instance.AgregarFav("20");
                await SessionManager.Instance.AgregarFav("21");
                var list = await SessionManager.Instance.CrearListaTop("cena");
                await SessionManager.Instance.AgregarRecetaAListaTop(list.SuccessResponse.Data.Id, "22");
            });

            var page = await GoToAsync<FavoritesPage>("//favorites");
            var favs = await UI(() => (FavoritesViewModel)page.BindingContext);
            // The page must show all three recipes, the favourites and the one in the TOP list,
            // and offer one list as a tag before the test goes on.
            await WaitFor(() => favs.List.Count == 3 && favs.AllTagsList.Count == 1 && !favs.IsLoading);
            // The ids are sorted here, so the assertion does not depend on the order the page
            // lists them in.
            Assert.Equal(new[] { "20", "21", "22" }, await UI(() => favs.List.Select(r => r.Id).OrderBy(id => id).ToArray()));

            await UI(() => favs.OnShowFavListsCommand.Execute(null));
            await WaitFor(() => Popup<ChooseListTopPopupPage>()?.List.Count == 1);
            await UI(() =>
            {
                var popup = Popup<ChooseListTopPopupPage>();
                // Selecting "cena" alone does not apply the choice; the popup's single button
                // confirms it.
                popup.OnSelectCommand.Execute(popup.List.Single(l => l.Name == "cena"));
                ((IButtonController)popup.Descendants().OfType<Button>().Single()).SendClicked();
            });

            // Once the popup has closed, only recipe 22, the one stored in "cena", is left.
            await WaitFor(() => Popup<ChooseListTopPopupPage>() == null && favs.List.Count == 1);
            Assert.Equal("22", await UI(() => favs.List.Single().Id));
            // The chosen list's tag is marked as selected, so the filter shows on screen.
            Assert.True(await UI(() => favs.AllTagsList.Single().IsSelected));
        }

        [Fact]
        public async Task The_last_favourite_taken_off_with_its_heart_leaves_the_empty_message_and_a_TOP_list_made_meanwhile_can_be_chosen()
        {
            // A single favourite, so the heart tap below empties the list.
            await StartWithAccountAsync(() => SessionManager.Instance.AgregarFav("23"));

            var page = await GoToAsync<FavoritesPage>("//favorites");
            var favs = await UI(() => (FavoritesViewModel)page.BindingContext);
            await WaitFor(() => favs.List.Count == 1 && !favs.IsLoading);
            // The empty message is looked up by its text and must stay hidden while a recipe is
            // listed.
            var empty = await UI(() => page.Descendants().OfType<Label>().Single(l => l.Text == "No hay recetas por mostrar"));
            Assert.False(await UI(() => empty.IsVisible));
            // The list is made straight on the server after the page has loaded, so the page
            // learns of it only through its next refresh.
            await SessionManager.Instance.CrearListaTop("postre");

            await UI(() =>
            {
                // The heart of the first row, run with its own CommandParameter just as a tap
                // would.
                var cell = (ViewCell)page.Descendants().OfType<ListView>().Single().TemplatedItems[0];
                var heart = cell.View.Descendants().OfType<ImageButton>().Single();
                heart.Command.Execute(heart.CommandParameter);
            });

            await WaitFor(() => favs.List.Count == 0 && empty.IsVisible);
            // The server also has no favourites left, not only the screen.
            Assert.Empty((await SessionManager.Instance.Favoritos()).SuccessResponse.Data);

            // The heart's refresh brings the new list without its recipes; choosing it still ends
            // the loading.
            await WaitFor(() => favs.AllTagsList.Count == 1);
            await UI(() => favs.OnShowFavListsCommand.Execute(null));
            await WaitFor(() => Popup<ChooseListTopPopupPage>()?.List.Count == 1);
            await UI(() =>
            {
                var popup = Popup<ChooseListTopPopupPage>();
                popup.OnSelectCommand.Execute(popup.List.Single());
                ((IButtonController)popup.Descendants().OfType<Button>().Single()).SendClicked();
            });
            // Choosing a list that holds no recipes must still end with IsLoading false and the
            // empty message shown.
            await WaitFor(() => Popup<ChooseListTopPopupPage>() == null && !favs.IsLoading && empty.IsVisible);
        }
    }
}
