using System.Threading.Tasks;
using Caldeno.Api.Stub;
using Caldeno.Example;
using Caldeno.ViewModels;
using LanbeLia.Helpers;
using Xamarin.Forms;
using Xunit;

namespace Caldeno.Tests
{
    public class SignInTests : AppTest
    {
        public SignInTests(ApiFixture api) : base(api)
        {
        }

        [Fact]
        public async Task A_guest_entry_from_the_login_page_lands_on_the_guest_shell()
        {
            await StartAppAsync();

            await UI(() => ((LoginViewModel)CurrentPage.BindingContext).OnLoginGuestCommand.Execute(null));

            await WaitFor(() => Application.Current.MainPage is AppShellGuest);
            Assert.True(await UI(() => AppMobileSettings.IsGuestUser));
            Assert.Equal(AppHost.Auth.CurrentUserId, await UI(() => AppMobileSettings.UserId));
            var user = TokenUser.FromToken(await AppHost.Auth.GetCurrentUserIdToken());
            Assert.True(user.IsGuest);
            Assert.Equal(AppHost.Auth.CurrentUserId, user.Uid);
        }
    }
}
