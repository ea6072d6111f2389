using System;
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Api.Stub;
using Caldeno.Example;
using Caldeno.Resx;
using Caldeno.ViewModels;
using Caldeno.Views;
using Caldeno.Views.Navigation;
using Caldeno.Views.Navigation.Alerts;
using Caldeno.Views.Navigation.Walkthrough;
using LanbeLia.Helpers;
using LanbeLia.Models;
using Xamarin.Forms;
using Xunit;

namespace Caldeno.Tests
{
    public class SignInTests : AppTest
    {
        const string Password = "Clave1234";

        public SignInTests(ApiFixture api) : base(api)
        {
        }

        [Fact]
        public async Task A_guest_entry_from_the_login_page_lands_on_the_guest_shell_home()
        {
            await StartAppAsync();

            await UI(() => Login().OnLoginGuestCommand.Execute(null));

            await WaitFor(() => Application.Current.MainPage is AppShellGuest && Shell.Current.CurrentPage is HomePage);
            Assert.True(await UI(() => AppMobileSettings.IsGuestUser));
            Assert.Equal(AppHost.Auth.CurrentUserId, await UI(() => AppMobileSettings.UserId));
            var user = TokenUser.FromToken(await AppHost.Auth.GetCurrentUserIdToken());
            Assert.True(user.IsGuest);
            Assert.Equal(AppHost.Auth.CurrentUserId, user.Uid);
        }

        [Fact]
        public async Task The_first_e_mail_login_opens_the_walkthrough()
        {
            var email = await NewUserAsync();
            await StartAppAsync();

            await LogInAsync(email, Password);

            await WaitFor(() => Shell.Current.CurrentPage is WalkthroughPage);
            Assert.Equal(AppHost.Auth.CurrentUserId, await UI(() => AppMobileSettings.UserId));
            Assert.Equal(email, AppHost.Auth.CurrentUserEmail);
        }

        [Fact]
        public async Task A_wrong_password_and_an_empty_e_mail_each_alert_and_stay_on_the_login_page()
        {
            var email = await NewUserAsync();
            await StartAppAsync();

            await LogInAsync(email, "Otra1234");
            await WaitFor(() => AlertText() == "Usuario y/o contraseña no válidos");
            await UI(() => Alert().OnOkCommand.Execute(null));
            await WaitFor(() => Alert() == null);
            await LogInAsync("", Password);
            await WaitFor(() => AlertText() == AppResources.EmailMissMessage);

            Assert.IsType<LoginPage>(await UI(() => Shell.Current.CurrentPage));
            Assert.False(AppHost.Auth.HasCurrentUser);
            Assert.Empty(await UI(() => AppMobileSettings.UserId));
        }

        static async Task<string> NewUserAsync()
        {
            var email = $"u{Guid.NewGuid():N}@example.com";
            Assert.True((await AppHost.Auth.SignInAsync(FirebaseSignInMethod.Register, email, Password)).SuccessfullLogin);
            return email;
        }

        static LoginViewModel Login() => (LoginViewModel)Shell.Current.CurrentPage.BindingContext;

        static Task LogInAsync(string email, string password) => UI(() =>
        {
            var login = Login();
            login.Email = email;
            login.Password = password;
            login.OnLoginCommand.Execute(null);
        });

        static AlertViewModel Alert() => Popup<AlertPage>()?.BindingContext as AlertViewModel;

        static string AlertText() => Alert()?.Text;
    }
}
