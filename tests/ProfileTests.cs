/*
 * Exercises the profile form reached from the profile tab's "TU INFO" entry, the change-password
 * page and the birth-date rule. Each outcome is checked in the app's alert and again in the user's
 * database record. Every test first writes the member's record with StartWithAccountAsync, so the
 * saved name starts as "Ana". OpenProfileAsync then opens the form, navigating to the tab only
 * when it isn't already current. Edits are made by setting view-model properties and running
 * commands on the main thread, and each save ends with CloseAlertAsync, which waits for the popup
 * to go before the test goes on.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Example;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using Caldeno.Views.Navigation.Walkthrough;
using Xamarin.Forms;
using Xunit;
using static Caldeno.Models.CaldeNoFirebaseUser;

namespace Caldeno.Tests
{
    public class ProfileTests : MemberTest
    {
        public ProfileTests(ApiFixture api) : base(api)
        {
        }

        [Fact]
        public async Task The_edited_profile_is_saved_to_the_database_and_shown_again()
        {
            await StartWithAccountAsync();
            var profile = await OpenProfileAsync();

            await UI(() =>
            {
                profile.Name = "Beatriz";
                profile.FatherLastName = "Soto";
                profile.Phone = "5587654321";
                // The gender command is given a lower-case "m", while the record and GenderString
                // hold "M", as the asserts below show.
                profile.OnGenderCommand.Execute("m");
                profile.UpdateProfileCommand.Execute(null);
            });
            await CloseAlertAsync("TU INFO", "Se actualizo TU INFO con éxito");

            // The record is read straight from the database rather than from the form, so a save
            // that only changed the view model fails here.
            var record = AppHost.Database.UserInfo(AppHost.Auth.CurrentUserId);
            Assert.Equal("Beatriz", record[DBTable.Name]);
            Assert.Equal("Soto", record[DBTable.FatherLastName]);
            Assert.Equal("5587654321", record[DBTable.PhoneNumber]);
            Assert.Equal("M", record[DBTable.Gender]);

            // Popping back to the tab and waiting for its user name shows the tab reloaded the
            // saved name. Reopening the form then shows it loads the new values from the record.
            await UI(() => Shell.Current.Navigation.PopAsync());
            var info = await UI(() => (YourInfoViewModel)Shell.Current.CurrentPage.BindingContext);
            await WaitFor(() => info.UserName == "Beatriz");
            profile = await OpenProfileAsync();
            Assert.Equal(("Beatriz", "Soto", "5587654321", "M"), await UI(() => (profile.Name, profile.FatherLastName, profile.Phone, profile.GenderString)));
        }

        [Fact]
        public async Task An_empty_name_is_not_saved_and_gives_its_alert()
        {
            await StartWithAccountAsync();
            var profile = await OpenProfileAsync();

            await UI(() =>
            {
                // A single space is refused as an empty name, so the check looks past whitespace
                // and not only at string length.
                profile.Name = " ";
                profile.UpdateProfileCommand.Execute(null);
            });

            await CloseAlertAsync("TU INFO", "Nombre no puede estar vacio");
            // The record still holds "Ana", the name StartWithAccountAsync wrote, so the refused
            // save wrote nothing.
            Assert.Equal("Ana", AppHost.Database.UserInfo(AppHost.Auth.CurrentUserId)[DBTable.Name]);
        }

        [Fact]
        public async Task The_birth_date_can_be_changed_only_once()
        {
            await StartWithAccountAsync();
            var profile = await OpenProfileAsync();
            // A fresh account may change its birth date.
            Assert.True(await UI(() => profile.CanChangeBirthDate));

            await PickBirthDateAsync(profile, new DateTime(1991, 3, 15));
            // DateTime(1991, 3, 15) is shown day first, as "15/03/1991".
            Assert.Equal("15/03/1991", await UI(() => profile.BirthDateString));
            await UI(() => profile.UpdateProfileCommand.Execute(null));
            await CloseAlertAsync("TU INFO", "Se actualizo TU INFO con éxito");
            var record = AppHost.Database.UserInfo(AppHost.Auth.CurrentUserId);
            // After the first change the record keeps the new date, and its CanChangeBirthDate
            // field reads "1".
            Assert.Equal(("15/03/1991", "1"), (record[DBTable.BirthDate], record[DBTable.CanChangeBirthDate]));

            await UI(() => Shell.Current.Navigation.PopAsync());
            profile = await OpenProfileAsync();
            // Once the date has been changed, the reopened form reports that no further change is
            // allowed.
            Assert.False(await UI(() => profile.CanChangeBirthDate));
            // A second date is still picked and saved, and the save alert still reports success.
            // The asserts after it show that the first date was kept in both the form and the
            // record.
            await PickBirthDateAsync(profile, new DateTime(2000, 1, 1));
            await UI(() => profile.UpdateProfileCommand.Execute(null));
            await CloseAlertAsync("TU INFO", "Se actualizo TU INFO con éxito");

            Assert.Equal("15/03/1991", await UI(() => profile.BirthDateString));
            Assert.Equal("15/03/1991", AppHost.Database.UserInfo(AppHost.Auth.CurrentUserId)[DBTable.BirthDate]);
        }

        [Fact]
        public async Task A_wrong_current_password_gives_its_alert_and_keeps_the_password()
        {
            await StartWithAccountAsync();
            var change = await OpenChangePasswordAsync();

            await ChangePasswordAsync(change, "Otra1234", "Nueva1234");

            await CloseAlertAsync("Cambio de contraseña", "Contraseña actual no válida");
            // Password is the account's starting password, so the stored password must still equal
            // it after the refused change.
            Assert.Equal(Password, AppHost.Auth.Users.Single(u => u.Email == Email).Password);
        }

        [Fact]
        public async Task After_a_password_change_the_new_password_signs_in()
        {
            await StartWithAccountAsync();
            var change = await OpenChangePasswordAsync();

            await ChangePasswordAsync(change, Password, "Nueva1234");
            await CloseAlertAsync("Cambio de contraseña", "El cambio de contraseña fue exitoso");
            // "//cofig" is the settings route as the app spells it.
            var settings = await GoToAsync<SettingsPage>("//cofig");
            await UI(() => ((SettingsViewModel)settings.BindingContext).OnLogOutCommand.Execute(null));
            // The null-conditional guards the moment while the main page is being swapped and
            // Shell.Current may be null.
            await WaitFor(() => Shell.Current?.CurrentPage is LoginPage);

            await LogInAsync(Email, "Nueva1234");

            // The first sign-in on this phone opens the tutorial.
            await WaitFor(() => Shell.Current.CurrentPage is WalkthroughPage);
            Assert.Equal(Email, AppHost.Auth.CurrentUserEmail);
        }

        /// <summary>
        /// From the profile tab, "TU INFO" opens the form, which loads the user's record.
        /// </summary>
        static async Task<ProfileViewModel> OpenProfileAsync()
        {
            // Navigation is skipped when the tab is already current, as it is after popping back
            // from the form.
            if (!(await UI(() => Shell.Current.CurrentPage) is YourInfoPage))
            {
                await GoToAsync<YourInfoPage>("//profile");
            }
            var info = await UI(() => (YourInfoViewModel)Shell.Current.CurrentPage.BindingContext);
            // The tab reloads the name on a return only once its first load has finished.
            await WaitFor(() => !info.IsloadingListsTops);
            // Runs only after the wait above, which the existing comment explains.
            await UI(() => info.OnYouInfoCommand.Execute(null));
            await WaitFor(() => Shell.Current.CurrentPage is ProfilePage);
            var profile = await UI(() => (ProfileViewModel)Shell.Current.CurrentPage.BindingContext);
            // The form's Password reading "password" is used as the sign that the record has
            // loaded into the form before a test edits its fields.
            await WaitFor(() => profile.Password == "password");
            return profile;
        }

        /// <summary>
        /// A tap on the birth date asks the form to open its picker; the user then picks a date.
        /// </summary>
        static Task PickBirthDateAsync(ProfileViewModel profile, DateTime date) => UI(() =>
        {
            // The command only opens the picker. The date is set on the named DatePicker, which is
            // how a user's pick reaches the view model.
            profile.OnEditBirthDateCommand.Execute(null);
            ((DatePicker)CurrentPage.FindByName("birthDatePicker")).Date = date;
        });

        static async Task<ChangePasswordViewModel> OpenChangePasswordAsync()
        {
            await OpenProfileAsync();
            // The change-password entry is a tappable view found by name on the form, not a
            // command on the profile view model.
            await UI(() => Tap((View)CurrentPage.FindByName("changePassword")));
            await WaitFor(() => Shell.Current.CurrentPage is ChangePasswordPage);
            return await UI(() => (ChangePasswordViewModel)Shell.Current.CurrentPage.BindingContext);
        }

        /// <summary>
        /// The confirmation is always set equal to the new password, so only the current-password
        /// check decides the outcome.
        /// </summary>
        static Task ChangePasswordAsync(ChangePasswordViewModel change, string current, string newPassword) => UI(() =>
        {
            change.CurrentPassword = current;
            change.NewPassword = newPassword;
            change.ConfirmNewPassword = newPassword;
            change.OnChangePasswordCommand.Execute(null);
        });
    }
}
