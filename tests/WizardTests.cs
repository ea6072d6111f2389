/*
 * Drives the app's UI through the suggestion wizard, its results page and the notifications popup,
 * against a fake API whose seeded JSON catalog backs every list shown. Each view-model read or
 * command runs inside UI(...), and WaitFor polls until asynchronous loads settle. A test opens the
 * wizard with OpenWizardAsync, moves through steps with Pick or the next and back commands, and
 * reaches results through ResultsAsync or WaitForResultsPageAsync. The seed, Api.Down and network
 * access are shared between tests, so each test that changes them undoes the change in a finally
 * block.
 */
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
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
    /// <summary>
    /// The "Te sugiero" wizard, its results and the notifications list, reached from the app's
    /// start as a guest or a member: the main button opens the wizard, the top bar the
    /// notifications.
    /// </summary>
    public class WizardTests : AppTest
    {
        /// <summary>
        /// The fixture reaches the base class, which exposes it as Api; several tests below edit
        /// its store and its Down flag.
        /// </summary>
        public WizardTests(ApiFixture api) : base(api)
        {
        }

        [Fact]
        public async Task The_wizard_offers_the_servers_published_options_and_a_pick_moves_on()
        {
            var wizard = await OpenWizardAsync();

            var steps = await UI(() => wizard.WizardItems.ToList());
            // Step ids follow the order of the server's questions.
            Assert.Equal(new[] { "1", "2", "3" }, await UI(() => steps.Select(s => s.Id).ToList()));
            // Only the first step uses the title-and-image template; the other two use the plain
            // one.
            Assert.Equal(new[] { TagType.Type1_TitleImage, TagType.Type1, TagType.Type1 }, await UI(() => steps.Select(s => s.WizardTemplateType).ToList()));
            // The draft tag "Navidad" is left out.
            Assert.Equal(new[] { "Pollo", "Carne", "Pescado", "Pasta", "Ensalada", "Postre", "Vegetariano" }, await UI(() => steps[0].Items.Select(i => i.Name).ToList()));
            // Before any pick the first step is the current one.
            Assert.True(await UI(() => steps[0].IsCurrent));

            // Executes the command on Items[1] ("Carne") directly, so index 1 is the picked entry
            // in the opacity list below.
            await UI(() => wizard.OnSelectItemCommand.Execute(steps[0].Items[1]));

            Assert.Equal(1, await UI(() => wizard.WizardSelected));
            Assert.True(await UI(() => steps[1].IsCurrent && !steps[0].IsCurrent));
            // The picked option stays at opacity 1 and the other six dim to 0.3, so opacities also
            // record the pick; the close test relies on this to see that picks were cleared.
            Assert.Equal(new[] { 0.3, 1, 0.3, 0.3, 0.3, 0.3, 0.3 }, await UI(() => steps[0].Items.Select(i => i.Opacity).ToList()));
        }

        [Fact]
        public async Task Back_drops_the_picks_of_the_step_returned_to_and_next_on_the_last_step_opens_the_results()
        {
            var wizard = await OpenWizardAsync();

            // Pollo moves to step 1, and back returns to step 0; because the results hold Carne
            // and not Pollo, the earlier pick was dropped.
            await Pick(wizard, "Pollo");
            await UI(() => wizard.OnPrevCommand.Execute(null));
            Assert.Equal(0, await UI(() => wizard.WizardSelected));
            await Pick(wizard, "Carne");
            // Back from the third step: the second step's pick is made again, not added to.
            await Pick(wizard, "Rápido");
            await UI(() => wizard.OnPrevCommand.Execute(null));
            await Pick(wizard, "Elaborado");
            // Trace: Carne moves to 1, Rápido to 2, back to 1, Elaborado to 2, so WizardSelected
            // is the last step.
            Assert.Equal(2, await UI(() => wizard.WizardSelected));
            await UI(() => wizard.OnNextCommand.Execute(null));

            var results = await ResultsAsync();
            Assert.Equal(new[] { "Carne", "Elaborado" }, await UI(() => results.WizardItems.Select(i => i.Name).ToList()));
            // The results list three recipes for the two picks; Pollo and Rápido play no part.
            Assert.Equal(new[] { "Carne en su jugo", "Pescado a la veracruzana", "Pollo a la naranja" }, await UI(() => results.Recipes.Select(r => r.Name).ToList()));
        }

        [Fact]
        public async Task Reload_on_a_step_without_options_loads_the_steps_again_once()
        {
            // The server has no published option for the second step yet.
            var tags = Api.Store.Catalog.Seed["preguntas"][1]["tags"].AsArray();
            foreach (var tag in tags)
                tag["estatus"] = "draft";
            WizardViewModel wizard;
            try
            {
                wizard = await OpenWizardAsync();
                await Pick(wizard, "Pollo");
                // After Pollo the wizard stands on the empty second step.
                Assert.Empty(await UI(() => wizard.WizardItems[1].Items));
            }
            finally
            {
                // The tags are published again before Reload runs, so the reload fetches them;
                // doing it in finally also keeps the shared seed intact if an assertion above
                // fails.
                foreach (var tag in tags)
                    tag["estatus"] = "published";
            }

            await UI(() => wizard.ReloadCommand.Execute(null));

            // Waiting on both flags avoids reading the steps while the reload is still in
            // progress.
            await WaitFor(() => !wizard.IsBusy && wizard.WizardItems.Count > 0);
            Assert.Equal(new[] { "1", "2", "3" }, await UI(() => wizard.WizardItems.Select(w => w.Id).ToList()));
            Assert.Equal(new[] { "Rápido", "Elaborado" }, await UI(() => wizard.WizardItems[1].Items.Select(i => i.Name).ToList()));
            // Reloading puts the wizard back on the first step.
            Assert.Equal(0, await UI(() => wizard.WizardSelected));
        }

        [Fact]
        public async Task Close_goes_home_and_restarts_the_wizard()
        {
            var wizard = await OpenWizardAsync();
            await Pick(wizard, "Pollo");

            // Close both navigates and resets state; the two waits check each effect separately.
            await UI(() => wizard.OnCloseCommand.Execute(null));

            await WaitFor(() => CurrentPage is HomePage);
            // Opacity 1 on every option means no step keeps a pick.
            await WaitFor(() => wizard.WizardSelected == 0 && wizard.WizardItems.All(w => w.Items.All(i => i.Opacity == 1)));
        }

        [Fact]
        public async Task The_results_list_the_recipes_for_the_chosen_tags_with_chips_paging_and_restart()
        {
            // A member start goes through StartAsMemberAsync instead of the guest login.
            var wizard = await OpenWizardAsync(asMember: true);

            await Pick(wizard, "Pollo");
            await Pick(wizard, "Rápido");
            // Cena is picked on the last step, and the results open without a further next
            // command.
            await Pick(wizard, "Cena");

            var results = await ResultsAsync();
            // The chips keep the order of the picks.
            Assert.Equal(new[] { "Pollo", "Rápido", "Cena" }, await UI(() => results.WizardItems.Select(i => i.Name).ToList()));
            // Every recipe tagged with one of the picks, most matches first.
            Assert.Equal(new[] { "Ensalada caprese con pesto", "Pasta al pesto", "Ensalada César con pollo", "Pollo a la naranja", "Pollo al pesto", "Hot cakes de avena", "Arroz rojo" },
                await UI(() => results.Recipes.Select(r => r.Name).ToList()));

            // The next page is empty: the list stays as it is and paging stops.
            await UI(() => results.RemainingItemsThresholdReachedCommand.Execute(null));
            // A RemainingItemsThreshold of -1 turns off Xamarin.Forms'
            // RemainingItemsThresholdReached, so no more pages are requested; the loading
            // indicator must also be hidden.
            await WaitFor(() => results.RemainingItemsThreshold == -1 && !results.ShowLoadingMore);
            // The seven recipes of the first page are kept.
            Assert.Equal(7, await UI(() => results.Recipes.Count));

            await UI(() => results.OnWizardRestartCommand.Execute(null));
            await WaitFor(() => CurrentPage is WizardPage);
            // The restart resets the same wizard view model that was opened at the start.
            await WaitFor(() => wizard.WizardSelected == 0);
        }

        [Fact]
        public async Task With_nothing_chosen_the_results_show_the_general_recipe_list()
        {
            var wizard = await OpenWizardAsync();

            // Three next commands without a pick skip every step, and the third opens the results.
            for (int i = 0; i < 3; i++)
                await UI(() => wizard.OnNextCommand.Execute(null));

            var results = await ResultsAsync();
            Assert.Empty(await UI(() => results.WizardItems.ToList()));
            // With no chips, all twelve recipes of the general list are shown.
            Assert.Equal(12, await UI(() => results.Recipes.Count));
        }

        [Fact]
        public async Task A_tag_no_recipe_carries_shows_the_not_found_state()
        {
            // The server offers a published option that no recipe is tagged with yet.
            var tags = Api.Store.Catalog.Seed["preguntas"][2]["tags"].AsArray();
            // The new option is published, so the wizard offers it on the third step.
            var colacion = new JsonObject { ["id"] = "99", ["nombre"] = "Colación", ["estatus"] = "published" };
            tags.Add(colacion);
            try
            {
                var wizard = await OpenWizardAsync();
                // Two next commands reach the third step without picks.
                await UI(() => wizard.OnNextCommand.Execute(null));
                await UI(() => wizard.OnNextCommand.Execute(null));
                // A pick on the last step opens the results by itself.
                await Pick(wizard, "Colación");

                // ResultsAsync is not used here because it asserts a successful load, while this
                // test expects the not-found state.
                var results = await WaitForResultsPageAsync();
                await WaitFor(() => results.EmptyStatus == ListStatus.NotDataFound);
                Assert.Empty(await UI(() => results.Recipes.ToList()));
            }
            finally
            {
                // Only the added object is removed, leaving the seed's own tags in place.
                tags.Remove(colacion);
            }
        }

        [Fact]
        public async Task Results_opened_offline_offer_a_reload_that_loads_them_once_online()
        {
            var wizard = await OpenWizardAsync();
            await Pick(wizard, "Pescado");
            // Pescado moves to step 1, and next reaches the last step.
            await UI(() => wizard.OnNextCommand.Execute(null));
            WizardResultsViewModel results;
            try
            {
                Connectivity.SetNetworkAccess(NetworkAccess.None);
                // Network access is cut before the last next command, so the first load of the
                // results runs offline.
                await UI(() => wizard.OnNextCommand.Execute(null));

                results = await WaitForResultsPageAsync();
                // The failed load shows both the reload state and an alert popup over the results
                // page.
                await WaitFor(() => results.EmptyStatus == ListStatus.Reload && Popup<AlertPage>() != null);
            }
            finally
            {
                // Network access is restored even if the waits fail, since later tests need it.
                Connectivity.SetNetworkAccess(NetworkAccess.Internet);
            }

            await UI(() => results.ReloadCommand.Execute(null));

            // Once online, a reload clears the empty state and loads the list.
            await WaitFor(() => results.EmptyStatus == ListStatus.None && !results.IsLoading);
            Assert.Equal(new[] { "Pescado a la veracruzana" }, await UI(() => results.Recipes.Select(r => r.Name).ToList()));
        }

        [Fact]
        public async Task The_notifications_button_lists_the_notifications_in_force()
        {
            await SignInAsGuestAsync();

            var notifications = await OpenNotificationsAsync();

            await WaitFor(() => notifications.NotifsStatus == ListStatus.HasItems);
            // Published and in force, newest first: the draft and the ended campaign are left out.
            Assert.Equal(new[] { "Nuevas recetas con pesto", "Responde Mis gustos" }, await UI(() => notifications.Notifications.Select(n => n.Title).ToList()));
            Assert.Equal("Prueba la pasta al pesto y el pollo al pesto.", await UI(() => notifications.Notifications[0].Description));

            await UI(() => notifications.OnCloseCommand.Execute(null));
            await WaitFor(() => Popup<NotifiationsPopupPage>() == null);
        }

        [Fact]
        public async Task With_no_notifications_the_popup_says_there_are_none_and_a_failed_request_offers_a_reload()
        {
            var table = Api.Store.Catalog.Seed["notificaciones"].AsArray();
            // The rows are copied before Clear so the same nodes can be added back in finally.
            var rows = table.ToList();
            table.Clear();
            try
            {
                await SignInAsGuestAsync();

                var notifications = await OpenNotificationsAsync();

                // An empty table gives the Empty status and not Reload.
                await WaitFor(() => notifications.NotifsStatus == ListStatus.Empty);
                Assert.Equal("No hay notificaciones por el momento", await UI(() => notifications.Message));

                // With the API down, the reload request fails and the popup switches to Reload.
                Api.Down = true;
                await UI(() => notifications.ReloadCommand.Execute(null));
                await WaitFor(() => notifications.NotifsStatus == ListStatus.Reload);
                Api.Down = false;
                await UI(() => notifications.ReloadCommand.Execute(null));
                // A second reload with the API up returns to Empty, since the table is still
                // cleared.
                await WaitFor(() => notifications.NotifsStatus == ListStatus.Empty);
            }
            finally
            {
                // Down is reset here as well so a failed assertion cannot leave the API down for
                // later tests.
                Api.Down = false;
                foreach (var row in rows)
                    table.Add(row);
            }
        }

        async Task SignInAsGuestAsync()
        {
            await StartAppAsync();
            // After StartAppAsync the current page's binding context is the login view model.
            await UI(() => ((LoginViewModel)CurrentPage.BindingContext).OnLoginGuestCommand.Execute(null));
            await WaitFor(() => CurrentPage is HomePage);
        }

        /// <summary>
        /// Signs in as a guest (or starts as a member) and taps the main button ("Te sugiero") on
        /// the home page; returns once the wizard has its steps.
        /// </summary>
        async Task<WizardViewModel> OpenWizardAsync(bool asMember = false)
        {
            if (asMember)
                await StartAsMemberAsync();
            else
                await SignInAsGuestAsync();
            // The main button's tab-bar command receives the suggest tab id from AppResources.
            await UI(() => ((TabBarViewModel)Find<MainButton>(CurrentPage).BindingContext).TapOnTabIten.Execute(AppResources.TabIdSuggest));
            await WaitFor(() => CurrentPage is WizardPage);
            var wizard = await UI(() => (WizardViewModel)CurrentPage.BindingContext);
            // The wizard is returned only after it is enabled and no longer busy, so its steps are
            // loaded.
            await WaitFor(() => wizard.IsEnabled && !wizard.IsBusy);
            return wizard;
        }

        /// <summary>Taps the option of that name on the wizard's current step.</summary>
        static Task Pick(WizardViewModel wizard, string name) => UI(() =>
            wizard.OnSelectItemCommand.Execute(wizard.WizardItems[wizard.WizardSelected].Items.Single(i => i.Name == name)));

        /// <summary>
        /// No load state is checked here, so callers can wait for error or empty states themselves.
        /// </summary>
        static async Task<WizardResultsViewModel> WaitForResultsPageAsync()
        {
            // The shell's page: an alert may already stand over it.
            await WaitFor(() => Shell.Current.CurrentPage is WizardResultPage);
            return await UI(() => (WizardResultsViewModel)Shell.Current.CurrentPage.BindingContext);
        }

        /// <summary>Waits for the results page and its first load.</summary>
        static async Task<WizardResultsViewModel> ResultsAsync()
        {
            var results = await WaitForResultsPageAsync();
            await WaitFor(() => !results.IsLoading);
            // ResultsAsync therefore suits only loads that succeed; error cases call
            // WaitForResultsPageAsync.
            Assert.Equal(ListStatus.None, await UI(() => results.EmptyStatus));
            return results;
        }

        /// <summary>Taps the top bar's notifications button on the page shown.</summary>
        static async Task<NotificationsViewModel> OpenNotificationsAsync()
        {
            // The navigation bar's command sits on the binding context of its Content, not of the
            // view itself.
            await UI(() => ((NavigationBarViewModel)Find<NavigationBarView>(CurrentPage).Content.BindingContext).OnNotificationCommand.Execute(null));
            await WaitFor(() => Popup<NotifiationsPopupPage>() != null);
            // The popup is looked up again for its view model once WaitFor has seen it appear.
            return await UI(() => (NotificationsViewModel)Popup<NotifiationsPopupPage>().BindingContext);
        }
    }
}
