/*
 * Checks the settings page, both as reached from the profile tab and by its own route. The tests
 * cover its header buttons, the terms and privacy pages, the tutorial and logout. Each test starts
 * with a member's record, runs view-model commands on the main thread and waits on the shell's
 * current page.
 */
using System.Threading.Tasks;
using Caldeno.Example;
using Caldeno.Resx;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using Caldeno.Views.Navigation.Walkthrough;
using LanbeLia.Helpers;
using Xamarin.Forms;
using Xunit;

namespace Caldeno.Tests
{
    public class SettingsTests : MemberTest
    {
        public SettingsTests(ApiFixture api) : base(api)
        {
        }

        [Fact]
        public async Task Settings_from_Tu_info_open_the_terms_the_privacy_notice_and_the_tutorial()
        {
            await StartWithAccountAsync();
            var info = (YourInfoViewModel)(await GoToAsync<YourInfoPage>("//profile")).BindingContext;
            await UI(() => info.OnConfigCommand.Execute(null));
            await WaitFor(() => Shell.Current.CurrentPage is SettingsPage);
            var settings = await UI(() => (SettingsViewModel)Shell.Current.CurrentPage.BindingContext);
            // Opened from the profile tab, settings show a back button and no menu button.
            Assert.True(await UI(() => settings.HasBackButon && !settings.HasMenuButton));

            await UI(() => settings.OnTermsAndConditionsCommand.Execute(null));
            await WaitFor(() => Shell.Current.CurrentPage is TermsPage);
            var terms = await UI(() => (TermsPage)Shell.Current.CurrentPage);
            // Terms and privacy both open a TermsPage, so their title and content are what tell
            // them apart.
            Assert.Equal((AppResources.TermsAndConditionsTitle, AppResources.TermsAndConditionsContent), await UI(() => (terms.PageTitle, terms.PageContent)));
            // Popping returns to settings before the next command runs, so the same settings view
            // model is still the one in use.
            await UI(() => Shell.Current.Navigation.PopAsync());

            await UI(() => settings.OnNoticeOfPrivacyCommand.Execute(null));
            await WaitFor(() => Shell.Current.CurrentPage is TermsPage);
            var privacy = await UI(() => (TermsPage)Shell.Current.CurrentPage);
            Assert.Equal((AppResources.PrivacyPolicyTitle, AppResources.PrivacyPolicyContent), await UI(() => (privacy.PageTitle, privacy.PageContent)));
            await UI(() => Shell.Current.Navigation.PopAsync());

            await UI(() => settings.TapOnTutorialCommand.Execute(null));
            await WaitFor(() => Shell.Current.CurrentPage is WalkthroughPage);
        }

        [Fact]
        public async Task Log_out_in_settings_leads_to_the_login_shell()
        {
            await StartWithAccountAsync();
            // "//cofig" is the app's settings route.
            var settings = await GoToAsync<SettingsPage>("//cofig");

            await UI(() => ((SettingsViewModel)settings.BindingContext).OnLogOutCommand.Execute(null));

            await WaitFor(() => Application.Current.MainPage is AppShellLogin && Shell.Current.CurrentPage is LoginPage);
            // Logout must clear the login flag in settings and sign the user out of auth, not only
            // swap the shell.
            Assert.False(await UI(() => AppMobileSettings.IsLogin));
            Assert.False(AppHost.Auth.HasCurrentUser);
        }
    }
}
