/*
 * Drives the recipe screens through their view models and views on the main thread, against the
 * in-process server that the shared ApiFixture runs. The fixture's Store, Down and SlowPath let a
 * test add rows to the catalogue, fail every request, or delay one path. Each test starts the app
 * either as a guest, through the login page's guest command, or as a signed-in member. It then
 * moves by tab, card tap or command, and waits on view-model state with WaitFor instead of fixed
 * delays. Cards are rebuilt from a list's item template so that their tap recognizers and heart
 * buttons can be reached. Tests that change the shared server restore it in finally blocks, since
 * every test in the collection uses the same fixture, one test at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Caldeno.Models;
using Caldeno.Resx;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using Caldeno.Views.Navigation.Alerts;
using LanbeLia.Services;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace Caldeno.Tests
{
    /// <summary>
    /// The recipe jobs: the catalogue and its filter, recipes by tag, search, recipe details with
    /// rating, comments, favourites, TOP lists and sharing.
    /// </summary>
    public class RecipesTests : AppTest
    {
        /// <summary>
        /// Receives the collection's single ApiFixture, so server state changed here is seen by
        /// every later test until it is restored.
        /// </summary>
        public RecipesTests(ApiFixture api) : base(api)
        {
        }

        #region Helpers

        /// <summary>
        /// Starts the app on the login page, takes the guest path, and returns once the guest shell
        /// shows its home page.
        /// </summary>
        async Task EnterAsGuestAsync()
        {
            // StartAppAsync leaves the login page current, which the cast to LoginViewModel on the
            // next line relies on.
            await StartAppAsync();
            await UI(() => ((LoginViewModel)CurrentPage.BindingContext).OnLoginGuestCommand.Execute(null));
            await WaitFor(() => Application.Current.MainPage is AppShellGuest && CurrentPage is HomePage);
        }

        /// <summary>
        /// The card the list's item template makes for the item, in the list as the platform puts it.
        /// </summary>
        static View Card(ItemsView list, object item)
        {
            // CreateContent builds a new, detached card each call, not the one the list shows, so
            // taps on it run the same bound commands without the list's own views.
            var card = (View)list.ItemTemplate.CreateContent();
            card.BindingContext = item;
            // Setting Parent to the list puts the card in the tree where the platform would place
            // it, so anything in the template that reads from its ancestors finds the list.
            card.Parent = list;
            return card;
        }

        /// <summary>
        /// Searches depth-first for the first TapGestureRecognizer: the element's own first one,
        /// else the first found under its logical children in order. It gives null when none
        /// exists. Unlike the base Tap, it returns the recognizer instead of firing it.
        /// </summary>
        static TapGestureRecognizer Tap(Element element) =>
            (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault()
            ?? ((IElementController)element).LogicalChildren.Select(Tap).FirstOrDefault(t => t != null);

        /// <summary>
        /// Taps the card of the item in the page's list, or in the list of that name.
        /// </summary>
        static Task TapCardAsync(object item, string listName = null) =>
            TapCardAsync(item, () => listName == null ? Find<CollectionView>(CurrentPage) : CurrentPage.FindByName<CollectionView>(listName));

        /// <summary>
        /// The list is looked up inside the main-thread call, so it comes from whatever page is
        /// current when the tap runs. The command is run with the recognizer's own parameter,
        /// because the recognizer may sit on a child of the card rather than on the card.
        /// </summary>
        static Task TapCardAsync(object item, Func<ItemsView> list) => UI(() =>
        {
            var tap = Tap(Card(list(), item));
            tap.Command.Execute(tap.CommandParameter);
        });

        /// <summary>
        /// Runs the tab bar's command with the tab's id from resources, which is what tapping that
        /// tab does.
        /// </summary>
        static Task TapTabAsync(string tabId) =>
            UI(() => ((TabBarViewModel)Find<TabBarView>(CurrentPage).BindingContext).TapOnTabIten.Execute(tabId));

        /// <summary>
        /// Recipes and categories load on their own, so both statuses must reach HasItems before a
        /// test reads either list.
        /// </summary>
        async Task<RecipesViewModel> OpenCatalogueAsync()
        {
            await TapTabAsync(AppResources.TabIdRecipes);
            await WaitFor(() => CurrentPage is RecipesPage);
            var vm = await UI(() => (RecipesViewModel)CurrentPage.BindingContext);
            await WaitFor(() => vm.RecipesLisStatus == ListStatus.HasItems && vm.CatsLisStatus == ListStatus.HasItems);
            return vm;
        }

        /// <summary>
        /// The card is chosen by name from the catalogue's own items, so its binding context is the
        /// object that list holds.
        /// </summary>
        async Task<RecipeDetailsViewModel> OpenDetailsAsync(RecipesViewModel catalogue, string name)
        {
            await TapCardAsync(await UI(() => catalogue.Recipes.First(r => r.Name == name)));
            // The wait also checks the name, so an earlier details page still current does not
            // pass for the new one.
            await WaitFor(() => CurrentPage is RecipeDetailsPage page && ((RecipeDetailsViewModel)page.BindingContext).Name == name);
            var vm = await UI(() => (RecipeDetailsViewModel)CurrentPage.BindingContext);
            // The related recipes are the last thing the page asks the server for.
            await WaitFor(() => vm.Tags.Count > 0 && vm.RelatedRecipes.Count > 0);
            return vm;
        }

        /// <summary>
        /// Names keep the list's order, so the assertions below check the order as well as the
        /// content.
        /// </summary>
        static string[] Names(IEnumerable<Recipe> recipes) => recipes.Select(r => r.Name).ToArray();

        #endregion

        /// <summary>
        /// The catalogue holds 12 recipes (the count after the filter is cleared below). With nine
        /// more it has 21: a first page of 20 and a second page of one.
        /// </summary>
        [Fact]
        public async Task The_catalogue_shows_the_servers_first_page_and_loads_the_next()
        {
            // The server's catalogue grows past one page of 20 with older recipes.
            var catalog = Api.Store.Catalog;
            // Each loop step gives an older created_on than the one before, so "Botana 9" is the
            // oldest and is the one recipe left for the second page.
            var older = Enumerable.Range(1, 9).Select(i =>
            {
                // DeepClone gives a separate node, so changing its id and name leaves the recipe
                // it copies untouched.
                var recipe = (JsonObject)catalog.Recipes.Last().DeepClone();
                recipe["id"] = (900 + i).ToString();
                recipe["nombre"] = $"Botana {i}";
                recipe["created_on"] = $"2023-01-{10 - i:00} 12:00:00";
                return recipe;
            }).ToList();
            // These rows stay in the shared store until the finally block removes them by
            // reference.
            catalog.Recipes.AddRange(older);
            try
            {
                await EnterAsGuestAsync();
                var vm = await OpenCatalogueAsync();

                // A page holds 20, so the first load shows 20 of the 21.
                Assert.Equal(20, await UI(() => vm.Recipes.Count));
                Assert.Equal("Ensalada caprese con pesto", await UI(() => vm.Recipes.First().Name));
                Assert.Equal(new[] { "TIPOS DE RECETAS", "SALSAS", "MARCAS" }, await UI(() => vm.Categories.Select(c => c.Name).ToArray()));

                // A next page that fails while the server is down is asked for again, not skipped.
                Api.Down = true;
                // This request fails with 503, and the wait only checks that the loading indicator
                // ends.
                await UI(() => vm.LoadMoreCommand.Execute(null));
                await WaitFor(() => !vm.ShowLoadingMore);
                Api.Down = false;
                // Had the failed page been counted as loaded, this call would ask for the third
                // page and the count would stay at 20.
                await UI(() => vm.LoadMoreCommand.Execute(null));
                // 21 means the second page, holding the single oldest row, was fetched after the
                // failure.
                await WaitFor(() => vm.Recipes.Count == 21 && !vm.ShowLoadingMore);
                Assert.Equal("Botana 9", await UI(() => vm.Recipes.Last().Name));

                // The third page is empty: the list ends and keeps what it has.
                await UI(() => vm.LoadMoreCommand.Execute(null));
                // In Xamarin.Forms a RemainingItemsThreshold of -1 turns off the event that asks
                // for more, so the list stops paging.
                await WaitFor(() => vm.RemainingItemsThreshold == -1 && !vm.ShowLoadingMore);
                Assert.Equal(21, await UI(() => vm.Recipes.Count));

                // A brand tapped on home then opens that brand's first page, with paging on again.
                // The list's header, with the chosen category's text, where the platform puts it.
                await UI(() => ((View)Find<CollectionView>(CurrentPage).Header).Parent = Find<CollectionView>(CurrentPage));
                await TapTabAsync(AppResources.TabIdHome);
                await WaitFor(() => CurrentPage is HomePage page && ((HomeViewModel)page.BindingContext).Brands.Any(b => b.Url == "dona-clara"));
                // The brand card is tapped in home's list named "brandsList", not in the first
                // CollectionView on the page.
                await TapCardAsync(await UI(() => ((HomeViewModel)CurrentPage.BindingContext).Brands.First(b => b.Url == "dona-clara")), "brandsList");
                await WaitFor(() => CurrentPage is RecipesPage && vm.RecipesLisStatus == ListStatus.HasItems && vm.SelectedCatText == "MARCAS / Doña Clara");
                Assert.Equal(new[] { "Pollo al pesto", "Pasta al pesto", "Flan napolitano", "Pescado a la veracruzana" }, await UI(() => Names(vm.Recipes)));
                // The threshold back at 1, after it was -1, shows paging is on again for the
                // filtered list.
                Assert.Equal(1, await UI(() => vm.RemainingItemsThreshold));
            }
            finally
            {
                // Down is cleared here too, in case an assertion failed while the server was down.
                Api.Down = false;
                // Removal is by reference, so only the nine added rows go and the store returns to
                // its 12 recipes.
                older.ForEach(r => catalog.Recipes.Remove(r));
            }
        }

        [Fact]
        public async Task Categories_that_come_after_30_seconds_still_fill_the_catalogue()
        {
            await EnterAsGuestAsync();
            // Set after the guest enters, so only the catalogue's category request is held back.
            Api.SlowPath = "/api/coleccion_de_categorias";
            // 31 s is just over the 30 seconds the test name speaks of.
            Api.SlowFor = TimeSpan.FromSeconds(31);
            try
            {
                await TapTabAsync(AppResources.TabIdRecipes);
                await WaitFor(() => CurrentPage is RecipesPage);
                var vm = await UI(() => (RecipesViewModel)CurrentPage.BindingContext);
                // 40 000 ms covers the 31 s delay plus the time to load and show the categories.
                await WaitFor(() => vm.RecipesLisStatus == ListStatus.HasItems && vm.CatsLisStatus == ListStatus.HasItems, 40000);
            }
            finally
            {
                // Cleared even on failure, so later tests get prompt answers.
                Api.SlowPath = null;
            }
        }

        [Fact]
        public async Task A_tip_under_the_catalogue_opens_its_details()
        {
            await EnterAsGuestAsync();
            var vm = await OpenCatalogueAsync();
            await WaitFor(() => vm.Tips.Count > 0);
            var tip = await UI(() => vm.Tips.First());

            // The tips live in a carousel inside the list's footer, so the list factory returns
            // that carousel and the card is built from its template.
            await TapCardAsync(tip, () =>
            {
                // The list's footer, where the platform puts it: in the list.
                var list = Find<CollectionView>(CurrentPage);
                var footer = (View)list.Footer;
                // The parent is set only when the footer has none, so a footer the platform
                // already placed keeps its parent.
                footer.Parent = footer.Parent ?? list;
                return Find<CarouselView>(footer);
            });

            // Matching on the tip's Id checks that the tapped tip, not just any tip, was opened.
            await WaitFor(() => CurrentPage is TipDetailsPage page && ((TipDetailsViewModel)page.BindingContext).Tip?.Id == tip.Id);
        }

        [Fact]
        public async Task A_guest_sees_the_cards_without_the_heart()
        {
            await EnterAsGuestAsync();
            var vm = await OpenCatalogueAsync();

            // The heart is taken as the first ImageButton in the card the template builds for the
            // first recipe.
            var heart = await UI(() => Find<ImageButton>(Card(Find<CollectionView>(CurrentPage), vm.Recipes.First())));

            Assert.False(await UI(() => heart.IsVisible));
        }

        [Fact]
        public async Task A_category_item_filters_the_catalogue_and_the_cross_clears_the_filter()
        {
            await EnterAsGuestAsync();
            var vm = await OpenCatalogueAsync();

            // Tapping a category card in the "cats" list opens the picker on that category.
            await TapCardAsync(await UI(() => vm.Categories.First()), "cats");
            await WaitFor(() => Popup<SelectRecipeCategoryPopupPage>() != null);
            var picker = await UI(() => (SelectRecipeCategoryPopupViewModel)Popup<SelectRecipeCategoryPopupPage>().BindingContext);
            Assert.Equal("TIPOS DE RECETAS", await UI(() => picker.SelectedCat.Name));

            // "right" moves the picker to the next category, from TIPOS DE RECETAS to SALSAS.
            await UI(() => picker.OnChageCatCommand.Execute("right"));
            Assert.Equal("SALSAS", await UI(() => picker.SelectedCat.Name));
            await UI(() => picker.OnSelectCommand.Execute(picker.SelectedCat.List.First(i => i.Name == "Pesto")));

            // Three recipes carry the Pesto tag, the same three that the tag and search tests
            // expect.
            await WaitFor(() => Popup<SelectRecipeCategoryPopupPage>() == null && vm.RecipesLisStatus == ListStatus.HasItems && vm.Recipes.Count == 3);
            Assert.Equal(new[] { "Ensalada caprese con pesto", "Pollo al pesto", "Pasta al pesto" }, await UI(() => Names(vm.Recipes)));
            Assert.Equal("SALSAS / Pesto", await UI(() => vm.SelectedCatText));

            try
            {
                // A next page asked for while a slow pull to refresh still loads ends, and so
                // does the refresh. A refresh whose request times out (after 60 s) ends too, and
                // offers a reload.
                Api.SlowPath = "/api/recetas_categorias";
                Api.SlowFor = TimeSpan.FromSeconds(1);
                // Setting IsRefreshing on a RefreshView to true runs its refresh command, as a
                // pull would.
                await UI(() => Find<RefreshView>(CurrentPage).IsRefreshing = true);
                await UI(() => vm.LoadMoreCommand.Execute(null));
                // The count stays 3, so the overlapping load-more request did not add or duplicate
                // rows.
                await WaitFor(() => !vm.ShowLoadingMore && !vm.IsRefreshing && vm.Recipes.Count == 3);
                // 61 s is past the 60 s request timeout the comment above names, so this refresh
                // fails rather than finishes.
                Api.SlowFor = TimeSpan.FromSeconds(61);
                await UI(() => Find<RefreshView>(CurrentPage).IsRefreshing = true);
                // 70 000 ms gives the 60 s timeout room to fire and the refresh to end.
                await WaitFor(() => !vm.IsRefreshing, 70000);
                // Error status is what lets the page offer a reload.
                Assert.Equal(ListStatus.Error, await UI(() => vm.RecipesLisStatus));
            }
            finally
            {
                Api.SlowPath = null;
            }

            // Clearing the filter reloads the whole catalogue of 12 and empties the header text.
            await UI(() => vm.OnClearFilterCommand.Execute(null));
            await WaitFor(() => vm.Recipes.Count == 12 && vm.RecipesLisStatus == ListStatus.HasItems);
            Assert.Equal("", await UI(() => vm.SelectedCatText));
        }

        [Fact]
        public async Task A_brand_on_home_opens_the_catalogue_filtered_by_that_brand()
        {
            await EnterAsGuestAsync();
            // Home's brands come from the server, so the brand is awaited before its command runs.
            var home = await UI(() => (HomeViewModel)CurrentPage.BindingContext);
            await WaitFor(() => home.Brands.Any(b => b.Url == "dona-clara"));

            // Runs home's brand command directly; the paging test reaches the same path by tapping
            // the brand card.
            await UI(() => home.OnBrandTapCommand.Execute(home.Brands.First(b => b.Url == "dona-clara")));

            await WaitFor(() => CurrentPage is RecipesPage);
            var vm = await UI(() => (RecipesViewModel)CurrentPage.BindingContext);
            await WaitFor(() => vm.RecipesLisStatus == ListStatus.HasItems && vm.SelectedCatText == "MARCAS / Doña Clara");
            Assert.Equal(new[] { "Pollo al pesto", "Pasta al pesto", "Flan napolitano", "Pescado a la veracruzana" }, await UI(() => Names(vm.Recipes)));
        }

        [Fact]
        public async Task A_tag_on_the_details_lists_the_recipes_with_that_tag_and_opens_them()
        {
            await EnterAsGuestAsync();
            var details = await OpenDetailsAsync(await OpenCatalogueAsync(), "Pasta al pesto");
            Assert.Contains("Pesto", await UI(() => details.Tags.ToList()));

            // The tag command opens a page listing every recipe carrying that tag.
            await UI(() => details.OnTapTagCommand.Execute("Pesto"));

            await WaitFor(() => CurrentPage is RecipesByTagPage);
            var vm = await UI(() => (RecipesByTagViewModel)CurrentPage.BindingContext);
            await WaitFor(() => vm.RecipesLisStatus == ListStatus.HasItems);
            Assert.Equal(new[] { "Ensalada caprese con pesto", "Pollo al pesto", "Pasta al pesto" }, await UI(() => Names(vm.Recipes)));

            // A card on the tag page opens details just as one in the catalogue does.
            await TapCardAsync(await UI(() => vm.Recipes.First()));
            await WaitFor(() => CurrentPage is RecipeDetailsPage page && ((RecipeDetailsViewModel)page.BindingContext).Name == "Ensalada caprese con pesto");
        }

        [Fact]
        public async Task Search_shows_the_servers_matches_page_by_page_and_ignores_blank_text()
        {
            await EnterAsGuestAsync();
            await TapTabAsync(AppResources.TabIdSearch);
            await WaitFor(() => Popup<SearchPopupPage>() != null);
            var search = await UI(() => (SearchPopupViewModel)Popup<SearchPopupPage>().BindingContext);

            await UI(() =>
            {
                // Blank text should not search: the popup is still showing when checked right
                // after.
                search.Text = "   ";
                search.OnSearchCommand.Execute(null);
            });
            Assert.NotNull(await UI(() => Popup<SearchPopupPage>()));

            await UI(() =>
            {
                search.Text = "pesto";
                search.OnSearchCommand.Execute(null);
            });
            await WaitFor(() => Popup<SearchPopupPage>() == null && CurrentPage is SearchResultRecipesPage);
            var vm = await UI(() => (SearchResultRecipesViewModel)CurrentPage.BindingContext);
            // The search page signals its first load with IsLoading, not a list status.
            await WaitFor(() => !vm.IsLoading);
            Assert.Equal(new[] { "Ensalada caprese con pesto", "Pollo al pesto", "Pasta al pesto" }, await UI(() => Names(vm.Recipes)));

            // The second page is empty: the results end there.
            await UI(() => vm.RemainingItemsThresholdReachedCommand.Execute(null));
            await WaitFor(() => vm.RemainingItemsThreshold == -1 && !vm.ShowLoadingMore);
            // The empty second page adds nothing, so the three matches stay.
            Assert.Equal(3, await UI(() => vm.Recipes.Count));

            // The last result is "Pasta al pesto", which the details check confirms.
            await TapCardAsync(await UI(() => vm.Recipes.Last()));
            await WaitFor(() => CurrentPage is RecipeDetailsPage page && ((RecipeDetailsViewModel)page.BindingContext).Name == "Pasta al pesto");
        }

        [Fact]
        public async Task A_card_opens_the_recipes_details()
        {
            await EnterAsGuestAsync();
            var vm = await OpenDetailsAsync(await OpenCatalogueAsync(), "Pasta al pesto");

            Assert.Equal("https://media.example/videos/pasta-al-pesto.mp4", await UI(() => vm.Video));
            Assert.Equal("20", await UI(() => vm.Minutes));
            Assert.Equal("5", await UI(() => vm.Rating));
            Assert.Equal(5, await UI(() => vm.Ingredients.Count));
            Assert.Equal(4, await UI(() => vm.Steps.Count));
            // Only the step's leading number goes; the numbers in its text stay.
            Assert.Equal(" Cuece 400 g de pasta en agua con sal.", await UI(() => vm.Steps[0].Description));
            Assert.Equal(2, await UI(() => vm.Products.Count));
            await WaitFor(() => vm.RelatedRecipes.Count > 0);
            // The related recipes leave out the recipe being shown.
            Assert.DoesNotContain("Pasta al pesto", await UI(() => Names(vm.RelatedRecipes)));
        }

        [Fact]
        public async Task A_member_rates_a_recipe_and_the_server_averages_it()
        {
            await StartAsMemberAsync();
            var catalogue = await OpenCatalogueAsync();
            // On a phone whose language writes a decimal comma, the server's "4.5" still reads 4.5.
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("es-ES");
            RecipeDetailsViewModel vm;
            try
            {
                vm = await OpenDetailsAsync(catalogue, "Sopa de tortilla");
            }
            finally
            {
                // Reset to null so later tests and threads go back to the system culture.
                CultureInfo.DefaultThreadCurrentCulture = null;
            }
            var recipe = await UI(() => catalogue.Recipes.First(r => r.Name == "Sopa de tortilla"));
            Assert.Equal("4.5", await UI(() => vm.Rating));
            // "0" is what MyRating shows before this member has rated.
            Assert.Equal("0", await UI(() => vm.MyRating));

            await UI(() => vm.RateRecipeCommand.Execute("3"));
            // RatingCancellationTokenSource is cleared once the rating request has finished, so
            // this wait covers the server's answer and not just the stars.
            await WaitFor(() => recipe.RatingCancellationTokenSource == null && vm.MyRating == "3");

            // The catalogue, refreshed, carries the server's new average; the details show it and
            // the member's own rating.
            await UI(() => Shell.Current.Navigation.PopAsync());
            await UI(() => catalogue.RefreshCommand.Execute(null));
            await WaitFor(() => !catalogue.IsRefreshing);
            var again = await OpenDetailsAsync(catalogue, "Sopa de tortilla");
            // The recipe averaged 4.5 before; the member's 3 brings the server's average to 4.0.
            Assert.Equal("4.0", await UI(() => again.Rating));
            await WaitFor(() => again.MyRating == "3");
        }

        [Fact]
        public async Task A_rating_the_server_refuses_puts_the_stars_back()
        {
            await StartAsMemberAsync();
            var catalogue = await OpenCatalogueAsync();
            var vm = await OpenDetailsAsync(catalogue, "Arroz rojo");
            var recipe = await UI(() => catalogue.Recipes.First(r => r.Name == "Arroz rojo"));
            await UI(() => vm.RateRecipeCommand.Execute("5"));
            await WaitFor(() => recipe.RatingCancellationTokenSource == null && vm.MyRating == "5");

            // The session's token is no longer one the server accepts.
            await UI(() => SessionManager.Instance.SetTokenValue("caducado"));
            await UI(() => vm.RateRecipeCommand.Execute("1"));
            // The stars move at once, before the server answers.
            Assert.Equal("1", await UI(() => vm.MyRating));

            await WaitFor(() => recipe.RatingCancellationTokenSource == null);
            // Once the refused request ends, the stars return to the last rating the server
            // accepted.
            Assert.Equal("5", await UI(() => vm.MyRating));
        }

        [Fact]
        public async Task A_guest_is_asked_to_sign_in_to_rate_comment_or_keep_a_recipe_in_a_top()
        {
            await EnterAsGuestAsync();
            var vm = await OpenDetailsAsync(await OpenCatalogueAsync(), "Arroz rojo");

            // Each of the three member-only actions is tried in turn. Each one must raise the
            // sign-in popup, which is closed before the next action.
            foreach (var (command, parameter) in new[] { (vm.RateRecipeCommand, "4"), (vm.AddCommentCommand, null), (vm.OnFavoriteCommand, null) })
            {
                await UI(() => command.Execute(parameter));
                await WaitFor(() => Popup<LoginOrRegisterPopupPage>() != null);
                await UI(() => PopupNavigation.Instance.PopAllAsync());
            }

            // The guest's tap changed no stars and opened no top-list popup.
            Assert.Equal("0", await UI(() => vm.MyRating));
            Assert.Null(await UI(() => Popup<SelectOrAddTopPopupPage>()));
        }

        [Fact]
        public async Task A_members_comment_shows_with_the_thank_you_alert_and_blank_text_is_ignored()
        {
            await StartAsMemberAsync();
            var vm = await OpenDetailsAsync(await OpenCatalogueAsync(), "Chilaquiles verdes");
            var before = await UI(() => vm.Comments.Count);

            await UI(() =>
            {
                vm.Comment = "   ";
                vm.AddCommentCommand.Execute(null);
            });
            // Blank text adds no comment and shows no alert.
            Assert.Equal(before, await UI(() => vm.Comments.Count));
            Assert.Null(await UI(() => Popup<AlertPage>()));

            await UI(() =>
            {
                vm.Comment = "Quedaron deliciosos";
                vm.AddCommentCommand.Execute(null);
            });
            await WaitFor(() => Popup<AlertPage>() != null);
            Assert.Equal("¡GRACIAS!", await UI(() => ((AlertViewModel)Popup<AlertPage>().BindingContext).Title));
            Assert.Equal("Quedaron deliciosos", await UI(() => vm.Comments.Last().Text));
            // The comment box is emptied after a comment is sent.
            Assert.Equal("", await UI(() => vm.Comment));
        }

        [Fact]
        public async Task The_heart_keeps_and_drops_a_favourite_on_the_server_and_in_the_app()
        {
            await StartAsMemberAsync();
            var vm = await OpenCatalogueAsync();
            var recipe = await UI(() => vm.Recipes.First(r => r.Name == "Flan napolitano"));

            var heart = await UI(() => Find<ImageButton>(Card(Find<CollectionView>(CurrentPage), recipe)));
            // A member sees the heart that a guest does not.
            Assert.True(await UI(() => heart.IsVisible));

            // SendClicked through IButtonController fires the button's click, as a tap would.
            await UI(() => ((IButtonController)heart).SendClicked());
            // A FavoriteId other than "-1" means the server has given the favourite its id.
            await WaitFor(() => recipe.IsFavorite && recipe.FavoriteId != "-1");
            Assert.Contains(await UI(() => App.Favs.ToList()), r => r.Id == recipe.Id);
            // Favoritos asks the server itself, so this checks the stored state and not only the
            // app's copy.
            var favs = await SessionManager.Instance.Favoritos();
            Assert.Contains(favs.SuccessResponse.Data, f => f.Receta.Id == recipe.Id);

            await UI(() => ((IButtonController)heart).SendClicked());
            // The second click drops the recipe from both the recipe flag and App.Favs.
            await WaitFor(() => !recipe.IsFavorite && !App.Favs.Any(r => r.Id == recipe.Id));
            favs = await SessionManager.Instance.Favoritos();
            Assert.DoesNotContain(favs.SuccessResponse.Data, f => f.Receta.Id == recipe.Id);
        }

        [Fact]
        public async Task A_recipe_goes_into_a_new_top_list_an_existing_one_or_the_plain_favourites()
        {
            await StartAsMemberAsync();
            var catalogue = await OpenCatalogueAsync();

            // Opens a recipe's details and its heart, which for a member shows the top-list popup
            // instead of adding a favourite at once.
            async Task<SelectOrAddListTopViewModel> OpenTopPopupAsync(string name)
            {
                var details = await OpenDetailsAsync(catalogue, name);
                await UI(() => details.OnFavoriteCommand.Execute(null));
                await WaitFor(() => Popup<SelectOrAddTopPopupPage>() != null);
                return await UI(() => (SelectOrAddListTopViewModel)Popup<SelectOrAddTopPopupPage>().BindingContext);
            }

            var top = await OpenTopPopupAsync("Carne en su jugo");
            await UI(() =>
            {
                // A hashtag with no list selected makes a new top list of that name.
                top.Hashtag = "Domingos";
                top.OnSaveCommand.Execute(null);
            });
            await WaitFor(() => Popup<SelectOrAddTopPopupPage>() == null && App.Favs.Any(r => r.Name == "Carne en su jugo"));
            // Back to the catalogue so the next details page can be opened from its cards.
            await UI(() => Shell.Current.Navigation.PopAsync());

            top = await OpenTopPopupAsync("Arroz rojo");
            // The list made a moment ago is now the only choice offered.
            Assert.Equal(new[] { "Domingos" }, await UI(() => top.List.Select(l => l.Name).ToArray()));
            await UI(() =>
            {
                top.OnSelectCommand.Execute(top.List.First());
                top.OnSaveCommand.Execute(null);
            });
            await WaitFor(() => Popup<SelectOrAddTopPopupPage>() == null && App.Favs.Any(r => r.Name == "Arroz rojo"));
            await UI(() => Shell.Current.Navigation.PopAsync());

            top = await OpenTopPopupAsync("Hot cakes de avena");
            // Saving with no hashtag and no list chosen keeps the recipe as a plain favourite.
            await UI(() => top.OnSaveCommand.Execute(null));
            await WaitFor(() => Popup<SelectOrAddTopPopupPage>() == null && App.Favs.Any(r => r.Name == "Hot cakes de avena"));

            var lists = await SessionManager.Instance.ListasTop();
            // Only one top list exists, so the plain favourite did not make a list of its own.
            var domingos = Assert.Single(lists.SuccessResponse.Data);
            // The names are sorted before comparing, so the order the server returns them in does
            // not matter.
            Assert.Equal(new[] { "Arroz rojo", "Carne en su jugo" }, domingos.Favoritos.Select(f => f.Receta.Nombre).OrderBy(n => n).ToArray());
            var favs = await SessionManager.Instance.Favoritos();
            Assert.Contains(favs.SuccessResponse.Data, f => f.Receta.Nombre == "Hot cakes de avena");
        }

        [Fact]
        public async Task Adding_to_a_top_list_gone_from_the_server_shows_an_error()
        {
            await StartAsMemberAsync();
            var catalogue = await OpenCatalogueAsync();
            // The list is made straight through the session, so the popup loads it from the
            // server.
            var created = await SessionManager.Instance.CrearListaTop("Fiestas");
            var details = await OpenDetailsAsync(catalogue, "Pollo a la naranja");
            await UI(() => details.OnFavoriteCommand.Execute(null));
            await WaitFor(() => Popup<SelectOrAddTopPopupPage>() != null);
            var top = await UI(() => (SelectOrAddListTopViewModel)Popup<SelectOrAddTopPopupPage>().BindingContext);

            // The list is deleted elsewhere while the popup shows it.
            await SessionManager.Instance.EliminarListaTop(created.SuccessResponse.Data.Id);
            await UI(() =>
            {
                top.OnSelectCommand.Execute(top.List.Single());
                top.OnSaveCommand.Execute(null);
            });

            await WaitFor(() => Popup<AlertPage>() != null);
            // The refused save shows an alert titled "Favorito" and leaves App.Favs without the
            // recipe.
            Assert.Equal("Favorito", await UI(() => ((AlertViewModel)Popup<AlertPage>().BindingContext).Title));
            Assert.DoesNotContain(await UI(() => App.Favs.ToList()), r => r.Name == "Pollo a la naranja");
        }

        [Fact]
        public async Task Share_hands_the_recipes_link_to_the_phone()
        {
            await EnterAsGuestAsync();
            var vm = await OpenDetailsAsync(await OpenCatalogueAsync(), "Pasta al pesto");

            // Sharing goes through the phone's share API, whose requests the test reads back.
            await UI(() => vm.OnShareCommand.Execute(null));

            // The link is built from the recipe's slug, here "pasta-al-pesto".
            await WaitFor(() => Xamarin.Essentials.Share.Requests.LastOrDefault()?.Uri == "https://www.recetas.example/recetas/pasta-al-pesto");
            Assert.Contains("Pasta al pesto", Xamarin.Essentials.Share.Requests.Last().Title);
        }
    }
}
