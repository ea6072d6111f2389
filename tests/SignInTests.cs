/*
 * Covers the ways into the app from the login shell: guest entry, e-mail login and its errors, and
 * the first-login walkthrough with its tastes quiz. It also covers Google, Facebook and Apple
 * sign-in, logout, registration with its field rules, and password recovery through reset codes
 * and links. Each test drives the login, register, recover and restore view models through
 * commands on the main thread, then waits on the main page, the current page or the alert text. A
 * failed attempt leaves an alert that must be closed before the next one, so ExpectAlertAsync runs
 * an action, waits for its text and closes it. The current user's id token is decoded with
 * TokenUser to check provider, e-mail, name and the guest flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Api.Stub;
using Caldeno.Example;
using Caldeno.Resx;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using Caldeno.Views.Navigation.Alerts;
using Caldeno.Views.Navigation.Walkthrough;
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
        public async Task A_guest_entry_from_the_login_page_lands_on_the_guest_shell_home()
        {
            await StartAppAsync();

            await UI(() => Login().OnLoginGuestCommand.Execute(null));

            // Guest entry replaces the main page with the guest shell instead of navigating inside
            // the login shell, so the wait checks the main page's type as well.
            await WaitFor(() => Application.Current.MainPage is AppShellGuest && Shell.Current.CurrentPage is HomePage);
            Assert.True(await UI(() => AppMobileSettings.IsGuestUser));
            // A guest still gets an auth user id. It is stored as the settings' UserId and carried
            // in the id token along with the guest flag.
            Assert.Equal(AppHost.Auth.CurrentUserId, await UI(() => AppMobileSettings.UserId));
            var user = TokenUser.FromToken(await AppHost.Auth.GetCurrentUserIdToken());
            Assert.True(user.IsGuest);
            Assert.Equal(AppHost.Auth.CurrentUserId, user.Uid);
        }

        [Fact]
        public async Task The_first_e_mail_login_opens_the_walkthrough()
        {
            // The account is registered before the app starts, so the login runs against an
            // existing user.
            var email = await RegisterUserAsync();
            await StartAppAsync();

            await LogInAsync(email, Password);

            // The first login on this device opens the walkthrough, not home.
            await WaitFor(() => CurrentPage is WalkthroughPage);
            Assert.Equal(AppHost.Auth.CurrentUserId, await UI(() => AppMobileSettings.UserId));
            // The same session is signed in under the e-mail that was entered, and its id is saved
            // to settings.
            Assert.Equal(email, AppHost.Auth.CurrentUserEmail);
        }

        [Fact]
        public async Task A_wrong_password_and_an_empty_e_mail_each_alert_and_stay_on_the_login_page()
        {
            var email = await RegisterUserAsync();
            await StartAppAsync();

            await LogInAsync(email, "Otra1234");
            // A wrong password gives the shared user-or-password text.
            await WaitFor(() => AlertText() == "Usuario y/o contraseña no válidos");
            // The alert has to be closed and gone before the second attempt; otherwise AlertText
            // would still read the first message.
            await UI(() => Alert().OnOkCommand.Execute(null));
            await WaitFor(() => Alert() == null);
            // An empty e-mail is caught with its own message.
            await LogInAsync("", Password);
            await WaitFor(() => AlertText() == AppResources.EmailMissMessage);

            Assert.IsType<LoginPage>(await UI(() => Shell.Current.CurrentPage));
            Assert.False(AppHost.Auth.HasCurrentUser);
            // An empty UserId means no user was saved to settings.
            Assert.Empty(await UI(() => AppMobileSettings.UserId));
        }

        [Fact]
        public async Task The_tastes_quiz_after_the_walkthrough_saves_the_answers_and_the_next_login_skips_it()
        {
            var email = await RegisterUserAsync();
            await StartAppAsync();
            await LogInAsync(email, Password);
            await WaitFor(() => CurrentPage is WalkthroughPage);

            // Closing the first walkthrough of a user with no saved tastes opens the tastes quiz.
            await UI(() => ((WalkthroughViewModel)CurrentPage.BindingContext).OnCloseCommand.Execute(null));
            await WaitFor(() => CurrentPage is MisGustosPage);
            await UI(() =>
            {
                // Six answers are tapped, each chip found by its Answer text. Single throws if a
                // text matches no chip or more than one.
                foreach (var answer in new[] { "Descubrir nuevas recetas", "Pollo", "Pasta", "De 15 a 45 min.", "Ninguna", "De 25 a 40" })
                {
                    Tap(Chips(CurrentPage).Single(chip => ((Models.MyTastes.Answer)chip.BindingContext).Text == answer));
                }
                ((MisGustosViewModel)CurrentPage.BindingContext).OnSaveMyTastesCommand.Execute(null);
            });
            await WaitFor(() => Application.Current.MainPage is AppShell && Shell.Current.CurrentPage is HomePage);
            // GetMyTastes is run on the main thread through AppHost.MainThread. The quiz saves its
            // answers as one entry, so Assert.Single expects exactly one.
            var tastes = await AppHost.MainThread.InvokeAsync(() => LanbeLia.Services.SessionManager.Instance.GetMyTastes());
            Assert.Single(tastes.SuccessResponse.Data);

            // The same account then logs out and signs in again. Landing straight on home shows
            // the saved tastes skipped the walkthrough and the quiz.
            await UI(() => App.LogOut());
            await WaitFor(() => Shell.Current?.CurrentPage is LoginPage);
            await LogInAsync(email, Password);
            await WaitFor(() => Application.Current.MainPage is AppShell && Shell.Current.CurrentPage is HomePage);
        }

        [Fact]
        public async Task Leaving_the_quiz_unanswered_enters_the_app_without_saving_tastes()
        {
            var email = await RegisterUserAsync();
            await StartAppAsync();
            await LogInAsync(email, Password);
            await WaitFor(() => CurrentPage is WalkthroughPage);
            await UI(() => ((WalkthroughViewModel)CurrentPage.BindingContext).OnCloseCommand.Execute(null));
            await WaitFor(() => CurrentPage is MisGustosPage);

            // Backing out of the quiz still enters the main shell.
            await UI(() => ((MisGustosViewModel)CurrentPage.BindingContext).OnTapBackCommand.Execute(null));

            await WaitFor(() => Application.Current.MainPage is AppShell && Shell.Current.CurrentPage is HomePage);
            var tastes = await AppHost.MainThread.InvokeAsync(() => LanbeLia.Services.SessionManager.Instance.GetMyTastes());
            // No answers were given, so nothing was saved.
            Assert.Empty(tastes.SuccessResponse.Data);
        }

        [Fact]
        public async Task Closing_the_first_walkthrough_of_a_user_with_saved_tastes_enters_the_app()
        {
            var email = await RegisterUserAsync();
            await StartAppAsync();
            await LogInAsync(email, Password);
            await WaitFor(() => CurrentPage is WalkthroughPage);
            // The tastes were saved on another phone.
            var saved = await AppHost.MainThread.InvokeAsync(() => LanbeLia.Services.SessionManager.Instance.SaveMyTastes("25", "40", "15", "45", "Descubrir nuevas recetas", "", "Pollo", "Ninguna"));
            Assert.True(saved.IsSuccess);

            // Tastes are already saved, so closing the walkthrough skips the quiz and lands on
            // home.
            await UI(() => ((WalkthroughViewModel)CurrentPage.BindingContext).OnCloseCommand.Execute(null));

            await WaitFor(() => Application.Current.MainPage is AppShell && Shell.Current.CurrentPage is HomePage);
        }

        [Fact]
        public async Task Google_sign_in_runs_the_firebase_sign_in_with_the_google_token()
        {
            await StartAppAsync();

            // The Google command signs in to Firebase with the Google token; reaching the
            // walkthrough shows it was that account's first login.
            await UI(() => Login().OnGoogleLoginCommand.Execute(null));

            await WaitFor(() => CurrentPage is WalkthroughPage);
            Assert.True(await UI(() => AppMobileSettings.IsGoogleLoginIn));
            var user = TokenUser.FromToken(await AppHost.Auth.GetCurrentUserIdToken());
            // The provider, e-mail and name in the id token must match the account that
            // AppHost.Google returns.
            Assert.Equal(("google.com", AppHost.Google.Account.Email, AppHost.Google.Account.Name), (user.SignInProvider, user.Email, user.Name));
            Assert.Equal(user.Uid, await UI(() => AppMobileSettings.UserId));
        }

        [Fact]
        public async Task Facebook_sign_in_runs_the_firebase_sign_in_with_the_facebook_token()
        {
            await StartAppAsync();

            await UI(() => Login().OnFacebookLoginCommand.Execute(null));

            await WaitFor(() => CurrentPage is WalkthroughPage);
            Assert.True(await UI(() => AppMobileSettings.IsFacebookLoginIn));
            var user = TokenUser.FromToken(await AppHost.Auth.GetCurrentUserIdToken());
            Assert.Equal(("facebook.com", AppHost.Facebook.Account.Email, AppHost.Facebook.Account.Name), (user.SignInProvider, user.Email, user.Name));
        }

        [Fact]
        public async Task Apple_sign_in_where_available_runs_the_firebase_sign_in_with_the_apple_token()
        {
            // Native Apple sign-in is switched on for this test only. The finally block turns it
            // off again, so later tests that share the host see it off.
            AppHost.Apple.IsAppleNativeAvailable = true;
            try
            {
                await StartAppAsync();
                // The login page offers Apple sign-in only while that flag is on.
                Assert.True(await UI(() => Login().IsAppleLoginAvailable));

                await UI(() => Login().OnAppleLoginCommand.Execute(null));

                await WaitFor(() => CurrentPage is WalkthroughPage);
                Assert.True(await UI(() => AppMobileSettings.IsAppleLoginIn));
                var user = TokenUser.FromToken(await AppHost.Auth.GetCurrentUserIdToken());
                // Only the provider and e-mail are compared for Apple, not the name.
                Assert.Equal(("apple.com", AppHost.Apple.Account.Email), (user.SignInProvider, user.Email));
            }
            finally
            {
                AppHost.Apple.IsAppleNativeAvailable = false;
            }
        }

        [Fact]
        public async Task A_failed_google_sign_in_alerts_and_signs_nobody_in()
        {
            await StartAppAsync();
            // NextError makes the next Google sign-in fail with that text. The app then shows its
            // own GoogleNoLoginMessage, not the error text.
            AppHost.Google.NextError = "Cancelado";

            await UI(() => Login().OnGoogleLoginCommand.Execute(null));

            await WaitFor(() => AlertText() == AppResources.GoogleNoLoginMessage);
            Assert.IsType<LoginPage>(await UI(() => Shell.Current.CurrentPage));
            Assert.False(AppHost.Auth.HasCurrentUser);
        }

        [Fact]
        public async Task Logging_out_returns_to_the_login_shell_with_the_user_data_cleared()
        {
            await StartAsMemberAsync();

            // Menu command "0" logs the member out.
            await UI(() => ((AppShellViewModel)Shell.Current.BindingContext).MenuCommand.Execute("0"));

            await WaitFor(() => Application.Current.MainPage is AppShellLogin && Shell.Current.CurrentPage is LoginPage);
            Assert.False(await UI(() => AppMobileSettings.IsLogin));
            Assert.Empty(await UI(() => AppMobileSettings.UserId));
            // Logout also clears the session's token value, not only the settings flags.
            Assert.Empty(await UI(() => LanbeLia.Services.SessionManager.Instance.GetTokenValue()));
            Assert.False(AppHost.Auth.HasCurrentUser);
        }

        [Fact]
        public async Task Closing_the_walkthrough_opened_from_settings_goes_back_to_settings()
        {
            await StartAsMemberAsync();
            // "//cofig" is the app's settings route.
            await UI(() => Shell.Current.GoToAsync("//cofig"));
            await WaitFor(() => Shell.Current.CurrentPage is SettingsPage);

            await UI(() => ((SettingsViewModel)Shell.Current.CurrentPage.BindingContext).TapOnTutorialCommand.Execute(null));
            await WaitFor(() => CurrentPage is WalkthroughPage);
            // A walkthrough opened from settings returns to settings when closed, instead of going
            // to the quiz or home.
            await UI(() => ((WalkthroughViewModel)CurrentPage.BindingContext).OnCloseCommand.Execute(null));

            await WaitFor(() => CurrentPage is SettingsPage);
        }

        [Fact]
        public async Task Registering_checks_each_field_rule_in_turn_and_creates_no_account_until_all_hold()
        {
            await StartAppAsync();
            var register = await OpenRegisterAsync();
            // A new GUID in the address each run means the e-mail is never already registered.
            var email = $"r{Guid.NewGuid():N}@example.com";

            // Each step fixes the previous failure and meets the next rule. The order of the
            // messages is therefore checked: fields, e-mail format, password format, matching
            // confirmation, then the two acceptance boxes.
            await ExpectAlertAsync(() => register.OnRegisterCommand.Execute(null), AppResources.RegisterMissFieldsMessage);
            await ExpectAlertAsync(() => Fill(register, "no-es-correo", Password, Password), "El formato del Correo Eléctrónico no es válido");
            // "clave1234" has no upper-case letter, so it breaks the password rule in the message.
            await ExpectAlertAsync(() => Fill(register, email, "clave1234", "clave1234"), "El formato de la contraseña no es válido. Debe ser de mínimo 8 posiciones y un máximo de 16, contener una letra mayúscula y un número.");
            // The password and "Clave9999" differ, so only the match rule fails.
            await ExpectAlertAsync(() => Fill(register, email, Password, "Clave9999"), AppResources.PasswordAndConfirmPasswordMustCoincideMessage);
            await ExpectAlertAsync(() => Fill(register, email, Password, Password), AppResources.MustAcceptTermsAndConditionsPrivacyMessage);
            // Terms are now accepted but privacy is not, which gives the privacy message.
            await ExpectAlertAsync(() => { register.OnAcceptTermsAndConditionsCommand.Execute(null); register.OnRegisterCommand.Execute(null); }, AppResources.MustAcceptPrivacyMessage);
            // Running the terms command a second time unchecks it, while privacy becomes checked,
            // so only the terms message is left.
            await ExpectAlertAsync(() => { register.OnAcceptTermsAndConditionsCommand.Execute(null); register.OnAcceptPrivacyCommand.Execute(null); register.OnRegisterCommand.Execute(null); }, AppResources.MustAcceptTermsAndConditionsMessage);

            // None of the refused attempts created an account for that e-mail.
            Assert.DoesNotContain(AppHost.Auth.Users, user => user.Email == email);
            Assert.IsType<RegisterPage>(await UI(() => CurrentPage));
        }

        [Fact]
        public async Task A_good_registration_creates_the_account_with_its_profile_signs_it_in_and_opens_the_walkthrough()
        {
            await StartAppAsync();
            var register = await OpenRegisterAsync();
            var email = $"r{Guid.NewGuid():N}@example.com";

            await UI(() =>
            {
                register.OnFemaleCommand.Execute(null);
                register.OnAcceptTermsAndConditionsCommand.Execute(null);
                register.OnAcceptPrivacyCommand.Execute(null);
                ((DatePicker)CurrentPage.FindByName("birthDatePicker")).Date = new DateTime(1991, 7, 23);
                // Fill comes last because it also sends the form.
                Fill(register, email, Password, Password);
            });

            // Success is recognised by the alert's title; closing it leads into the walkthrough.
            await WaitFor(() => Alert()?.Title == AppResources.RegisterOkAlertTitle);
            await UI(() => Alert().OnOkCommand.Execute(null));
            await WaitFor(() => CurrentPage is WalkthroughPage);
            // The display name is the name and both last names joined by spaces.
            Assert.Equal((email, "Ana López Ruiz"), (AppHost.Auth.CurrentUserEmail, AppHost.Auth.CurrentUserDisplayname));
            var record = AppHost.Database.UserInfo(AppHost.Auth.CurrentUserId);
            Assert.Equal(("Ana", "López", "Ruiz", "M"), (record["name"], record["fatherlastname"], record["motherlastname"], record["gender"]));
            // The birth date is stored day first, "23/07/1991".
            Assert.Equal("23/07/1991", record["birthdate"]);
            Assert.Equal(AppHost.Auth.CurrentUserId, await UI(() => AppMobileSettings.UserId));
        }

        [Fact]
        public async Task Registering_an_e_mail_already_in_use_gives_firebase_s_text()
        {
            var email = await RegisterUserAsync();
            await StartAppAsync();
            var register = await OpenRegisterAsync();

            await UI(() =>
            {
                register.OnAcceptTermsAndConditionsCommand.Execute(null);
                register.OnAcceptPrivacyCommand.Execute(null);
                Fill(register, email, Password, Password);
            });

            // The message is the auth service's text for an e-mail already in use, shown as the
            // alert.
            await WaitFor(() => AlertText() == "Correo electrónico ya está en uso");
            Assert.False(AppHost.Auth.HasCurrentUser);
        }

        [Fact]
        public async Task Recovering_the_password_of_a_known_e_mail_issues_a_reset_code_and_returns_to_login()
        {
            var email = await RegisterUserAsync();
            await StartAppAsync();
            var recover = await OpenRecoverAsync();

            await UI(() => { recover.Email = email; recover.OnRecoverPasswordCommand.Execute(null); });

            await WaitFor(() => Alert()?.Title == AppResources.CheckEmailAlertTitle);
            // Recovery issues a reset code for that e-mail before the alert is closed.
            Assert.Contains(AppHost.Auth.ResetCodes, code => code.Email == email);
            await UI(() => Alert().OnOkCommand.Execute(null));
            await WaitFor(() => CurrentPage is LoginPage);
        }

        [Fact]
        public async Task Recovering_the_password_of_an_unknown_or_empty_e_mail_alerts_and_issues_no_code()
        {
            await StartAppAsync();
            var recover = await OpenRecoverAsync();
            var email = $"n{Guid.NewGuid():N}@example.com";

            // An unknown e-mail gets the send-error message, and a single space counts as a
            // missing e-mail.
            await ExpectAlertAsync(() => { recover.Email = email; recover.OnRecoverPasswordCommand.Execute(null); }, AppResources.ErrorOnSendRecoverPasswordEmailMessage);
            await ExpectAlertAsync(() => { recover.Email = " "; recover.OnRecoverPasswordCommand.Execute(null); }, AppResources.MissEmailMessage);

            Assert.DoesNotContain(AppHost.Auth.ResetCodes, code => code.Email == email);
            Assert.IsType<RecoverPasswordPage>(await UI(() => CurrentPage));
        }

        [Fact]
        public async Task Restoring_the_password_from_the_reset_link_makes_the_new_password_work_and_the_old_one_fail()
        {
            var email = await RegisterUserAsync();
            await StartAppAsync();
            // The reset is requested straight from auth, so the link exists before the app handles
            // it.
            Assert.True(await AppHost.Auth.SendResetPasswordAsync(email));

            // Last picks the newest code for the e-mail; handling its link opens the restore page.
            await UI(() => AppHost.HandleLink(AppHost.Auth.ResetCodes.Last(code => code.Email == email).Link));
            await WaitFor(() => CurrentPage is RestorePasswordPage);
            await UI(() =>
            {
                var restore = (RestorePasswordViewModel)CurrentPage.BindingContext;
                // The chained assignment gives both fields the same value.
                restore.NewPassword = restore.ConfirmNewPassword = "Nueva2025";
                restore.OnRestorePasswordCommand.Execute(null);
            });
            await WaitFor(() => AlertText() == AppResources.RecoverPasswodMessage);
            await UI(() => Alert().OnOkCommand.Execute(null));
            await WaitFor(() => CurrentPage is LoginPage);

            // The old password now fails. SetLogin fills and sends the login form itself, and
            // ExpectAlertAsync closes the resulting alert.
            await ExpectAlertAsync(() => SetLogin(email, Password), "Usuario y/o contraseña no válidos");
            await LogInAsync(email, "Nueva2025");
            await WaitFor(() => CurrentPage is WalkthroughPage);
        }

        [Fact]
        public async Task A_reset_link_opened_away_from_the_login_page_opens_the_restore_page_when_login_shows_again()
        {
            var email = await RegisterUserAsync();
            await StartAppAsync();
            Assert.True(await AppHost.Auth.SendResetPasswordAsync(email));
            var register = await OpenRegisterAsync();

            // Handling the link while the register page is current doesn't navigate away from it.
            await UI(() => AppHost.HandleLink(AppHost.Auth.ResetCodes.Last(code => code.Email == email).Link));
            Assert.IsType<RegisterPage>(await UI(() => CurrentPage));
            await UI(() => register.OnBackCommand.Execute(null));

            // Going back to login is what opens the restore page for the waiting link.
            await WaitFor(() => CurrentPage is RestorePasswordPage);
        }

        [Fact]
        public async Task An_expired_or_already_used_reset_code_is_refused_and_the_password_stays()
        {
            var email = await RegisterUserAsync();
            await StartAppAsync();
            Assert.True(await AppHost.Auth.SendResetPasswordAsync(email));
            var expired = AppHost.Auth.ResetCodes.Last(code => code.Email == email);
            // Moving ExpiresAt a minute into the past makes this code expired without waiting.
            expired.ExpiresAt = DateTime.UtcNow.AddMinutes(-1);
            Assert.True(await AppHost.Auth.SendResetPasswordAsync(email));
            var used = AppHost.Auth.ResetCodes.Last(code => code.Email == email);
            // The second code is used up directly through auth, and it sets the original password
            // again, so the account's password doesn't change.
            Assert.True((await AppHost.Auth.ConfirmResetPasswordAsync(used.Code, Password)).passed);

            // The expired link opens the restore page; the used link is later handled on the page
            // that is already open.
            await UI(() => AppHost.HandleLink(expired.Link));
            await WaitFor(() => CurrentPage is RestorePasswordPage);
            var restore = await UI(() => (RestorePasswordViewModel)CurrentPage.BindingContext);
            await UI(() => restore.NewPassword = restore.ConfirmNewPassword = "Nueva2025");
            await ExpectAlertAsync(() => restore.OnRestorePasswordCommand.Execute(null), "El código ha expirado");
            await UI(() => AppHost.HandleLink(used.Link));
            // A code that was already used gets the general confirmation error rather than the
            // expiry text.
            await ExpectAlertAsync(() => restore.OnRestorePasswordCommand.Execute(null), "Hubo un error al confirmar el cambio de contraseña");

            // Reauthenticating with the original password shows that neither link changed it.
            Assert.True((await AppHost.Auth.ReauthenticateUserAsync(email, Password)).result);
        }

        [Fact]
        public async Task Offline_the_login_alerts_that_there_is_no_connection_and_signs_nobody_in()
        {
            var email = await RegisterUserAsync();
            await StartAppAsync();
            // Network access is cut through Xamarin.Essentials. The finally block restores
            // internet access so later tests aren't left offline.
            Xamarin.Essentials.Connectivity.SetNetworkAccess(Xamarin.Essentials.NetworkAccess.None);
            try
            {
                await LogInAsync(email, Password);

                await WaitFor(() => AlertText() == AppResources.InternetNoConectionMessage);
                Assert.False(AppHost.Auth.HasCurrentUser);
            }
            finally
            {
                Xamarin.Essentials.Connectivity.SetNetworkAccess(Xamarin.Essentials.NetworkAccess.Internet);
            }
        }

        [Fact]
        public async Task A_guest_asked_to_log_in_or_register_who_picks_registering_is_logged_out_and_gets_the_register_page()
        {
            await StartAppAsync();
            await UI(() => Login().OnLoginGuestCommand.Execute(null));
            await WaitFor(() => Shell.Current.CurrentPage is HomePage);
            // Shows the prompt a guest gets for actions that need an account.
            await UI(() => Helpers.AlertManager.LoginOrRegisterMessage("Para calificar esta receta"));
            await WaitFor(() => Popup<LoginOrRegisterPopupPage>() != null);

            // The popup's button is found by its text and clicked directly, as a tap would.
            await UI(() => Popup<LoginOrRegisterPopupPage>().Descendants().OfType<Button>().Single(b => b.Text == "REGÍSTRATE").SendClicked());

            // This path logs the guest out and swaps the main page to the login shell before
            // register opens, so it gets a longer 15000 wait.
            await WaitFor(() => Application.Current.MainPage is AppShellLogin && CurrentPage is RegisterPage, 15000);
            Assert.False(await UI(() => AppMobileSettings.IsGuestUser));
            Assert.False(AppHost.Auth.HasCurrentUser);
        }

        static async Task<RegisterViewModel> OpenRegisterAsync()
        {
            await UI(() => Login().OnRegisterCommand.Execute(null));
            await WaitFor(() => CurrentPage is RegisterPage);
            return await UI(() => (RegisterViewModel)CurrentPage.BindingContext);
        }

        static async Task<RecoverPasswordViewModel> OpenRecoverAsync()
        {
            await UI(() => Login().OnRecoverPasswordCommand.Execute(null));
            await WaitFor(() => CurrentPage is RecoverPasswordPage);
            return await UI(() => (RecoverPasswordViewModel)CurrentPage.BindingContext);
        }

        /// <summary>
        /// Fills the register form for Ana López Ruiz with these credentials and sends it.
        /// </summary>
        static void Fill(RegisterViewModel register, string email, string password, string confirmation)
        {
            register.Name = "Ana";
            register.FatherLastName = "López";
            register.MotherLastName = "Ruiz";
            register.Email = email;
            register.Password = password;
            register.ConfirmPassword = confirmation;
            register.OnRegisterCommand.Execute(null);
        }

        /// <summary>
        /// Runs the action on the main thread, waits for the alert with this text, then closes it.
        /// </summary>
        static async Task ExpectAlertAsync(Action action, string text)
        {
            await UI(action);
            await WaitFor(() => AlertText() == text);
            await UI(() => Alert().OnOkCommand.Execute(null));
            await WaitFor(() => Alert() == null);
        }

        /// <summary>
        /// Hard-casts the current page's context, so it is valid only while the login page is
        /// current.
        /// </summary>
        static LoginViewModel Login() => (LoginViewModel)Shell.Current.CurrentPage.BindingContext;

        /// <summary>
        /// Fills and sends the login form without waiting on its outcome.
        /// </summary>
        static void SetLogin(string email, string password)
        {
            var login = Login();
            login.Email = email;
            login.Password = password;
            login.OnLoginCommand.Execute(null);
        }

        /// <summary>
        /// The answer chips the quiz's tag views laid out.
        /// </summary>
        static System.Collections.Generic.IEnumerable<View> Chips(Element root) =>
            root.Descendants().OfType<DLToolkit.Forms.Controls.TagEntryView>().SelectMany(tags => tags.Children);

        /// <summary>
        /// Returns null when no alert is showing, so comparing it to a message gives false instead
        /// of throwing.
        /// </summary>
        static string AlertText() => Alert()?.Text;
    }
}
