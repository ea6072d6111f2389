/*
 * Backs the sign-up form. It exposes bindable fields for the user's three name parts, email, two
 * passwords, birth date, gender and two consent flags, plus commands that toggle password
 * visibility, pick a gender, open the legal pages and register. Registering runs a connectivity
 * check, then CanRegister's ordered validation, then creates the account through
 * AuthFirebaseManager, saves the login, uploads the profile fields and navigates onward. Each text
 * property raises a matching IsXNullOrWhiteSpace notification when its value changes, so the page
 * can flag empty fields. The constructor calls Init to seed the picker's date range and the
 * default birth date.
 */
using Caldeno.Helpers;
using Caldeno.Resx;
using Newtonsoft.Json;
using Plugin.Geofence;
using System;
using System.Globalization;
using System.Threading.Tasks;
using Caldeno.Models;
using Xamarin.Forms;
using Caldeno.Views;
using Caldeno.Views.Navigation.Walkthrough;
using LanbeLia.Services;
using Caldeno.Views.Navigation;
using LanbeLia.Helpers;

namespace Caldeno.ViewModels
{
    public class RegisterViewModel : BaseViewModel
    {
        private string _name = "";
        private string _fatherLastname = "";
        private string _motherLastname = "";
        private string _email = "";
        private string _password = "";
        private string _confirmPassword = "";
        private string _birthdateString = "";
        private DateTime _birthDate;
        private DateTime _minDate;
        private DateTime _maxhDate;
        private bool _hidePassword = true;
        private bool _hideConfirmPassword = true;
        private bool _isBirthDateChanged;
        private bool _showErrors;
        private bool _isValidPassword;
        private bool _isValidConfirmPassword;
        private bool _isAcceptTermsAndConditions;
        private bool _isAcceptPrivacy;
        private Caldeno.Models.GenderCat _gender;

        public RegisterViewModel()
        {
            OnBackCommand = new Command(ExecuteBack);
            OnShowPasswordCommand = new Command(ExecuteShowPassword);
            OnShowConfirmPasswordCommand = new Command(ExecuteShowConfirmPassword);
            OnFemaleCommand = new Command(ExecuteFemaleCommand);
            OnMaleCommand = new Command(ExecuteMaleCommand);
            OnAcceptTermsAndConditionsCommand = new Command(ExecuteAcceptTermsAndConditions);
            OnAcceptPrivacyCommand = new Command(ExecuteAcceptPrivacy);
            OnRegisterCommand = new Command(ExecuteRegister);
            TermsPrivacyCommand = new Command<string>(ExecuteTermsPrivacyCommand);
            OnShowDatePopupComand = new Command(ExecuteSHowDatePopupCommand);
            Init();
        }

        /// <summary>
        /// Sets the picker range to the last 100 years up to now and defaults the birth date to 18
        /// years before today. BirthDateString is seeded with today's text before BirthDate is
        /// assigned. The first assignment, today's MaxDate, then compares equal and leaves
        /// IsBirthDateChanged false. The second, 18 years back, differs and sets it true, and the
        /// explicit assignment afterwards keeps it true either way.
        /// </summary>
        private void Init()
        {
            var dt = DateTime.Now;
            dt = dt.ToLocalTime();
            MinDate = dt.AddYears(-100);

            dt = DateTime.Now;
            MaxDate = dt.ToLocalTime();

            dt = MaxDate;
            // Day-first format, e.g. the ninth of March 2024 becomes "09/03/2024". This same text
            // is compared in BirthDate, which then replaces it with the picked date's text.
            BirthDateString = dt.ToString("dd/MM/yyyy", CultureInfo.CreateSpecificCulture("es-MX"));

            BirthDate = MaxDate;
            dt = DateTime.Now;
            dt = dt.ToLocalTime();
            BirthDate = dt.AddYears(-18);
            IsBirthDateChanged = true;
        }

        /// <summary>
        /// Recomputed on every read. The Name setter raises this notification only when SetProperty
        /// reports a new value, and the five other text fields below pair up the same way.
        /// </summary>
        public bool IsNameNullOrWhiteSpace => string.IsNullOrWhiteSpace(Name);
        public string Name
        {
            get => _name;
            set
            {
                if ( SetProperty(ref _name, value) )
                {
                    OnPropertyChanged(nameof(IsNameNullOrWhiteSpace));
                }
            }
        }

        public bool IsFatherLastNameNullOrWhiteSpace => string.IsNullOrWhiteSpace(FatherLastName);
        public string FatherLastName
        {
            get => _fatherLastname;
            set
            {
                if ( SetProperty(ref _fatherLastname, value) )
                {
                    OnPropertyChanged(nameof(IsFatherLastNameNullOrWhiteSpace));
                }
            }
        }

        public bool IsMotherLastNameNullOrWhiteSpace => string.IsNullOrWhiteSpace(MotherLastName);
        public string MotherLastName
        {
            get => _motherLastname;
            set
            {
                if ( SetProperty(ref _motherLastname, value) )
                {
                    OnPropertyChanged(nameof(IsMotherLastNameNullOrWhiteSpace));
                }
            }
        }

        public bool IsEmailNullOrWhiteSpace => string.IsNullOrWhiteSpace(Email);
        public string Email
        {
            get => _email;
            set
            {
                if ( SetProperty(ref _email, value) )
                {
                    OnPropertyChanged(nameof(IsEmailNullOrWhiteSpace));
                }
            }
        }

        public bool IsPasswordNullOrWhiteSpace => string.IsNullOrWhiteSpace(Password);
        public string Password
        {
            get => _password;
            set
            {
                if ( SetProperty(ref _password, value) )
                {
                    OnPropertyChanged(nameof(IsPasswordNullOrWhiteSpace));
                }
            }
        }

        public bool IsConfirmPasswordNullOrWhiteSpace => string.IsNullOrWhiteSpace(ConfirmPassword);
        public string ConfirmPassword
        {
            get => _confirmPassword;
            set
            {
                if ( SetProperty(ref _confirmPassword, value) )
                {
                    OnPropertyChanged(nameof(IsConfirmPasswordNullOrWhiteSpace));
                }
            }
        }

        public string BirthDateString
        {
            get => _birthdateString;
            set => SetProperty(ref _birthdateString, value);
        }


        /// <summary>
        /// Within this class these two flags are set only by CanRegister as it reaches each
        /// password check. They keep their last values until the next register attempt.
        /// </summary>
        public bool IsValidPassword
        {
            get => _isValidPassword;
            set => SetProperty(ref _isValidPassword, value);
        }

        public bool IsValidConfirmPassword
        {
            get => _isValidConfirmPassword;
            set => SetProperty(ref _isValidConfirmPassword, value);
        }

        /// <summary>
        /// IsBirthDateChanged is true whenever the picked date's day-first text differs from
        /// BirthDateString, the text of the date before it (Init starts it at today's).
        /// BirthDateString then takes the picked date's text, which the page shows and register sends.
        /// </summary>
        public DateTime BirthDate
        {
            get => _birthDate;
            set
            {
                if ( SetProperty(ref _birthDate, value) )
                {
                    var text = value.ToString("dd/MM/yyyy", CultureInfo.CreateSpecificCulture("es-MX"));
                    IsBirthDateChanged = text != BirthDateString;
                    BirthDateString = text;
                }
            }
        }
        public bool IsBirthDateChanged
        {
            get => _isBirthDateChanged;
            set => SetProperty(ref _isBirthDateChanged, value);
        }

        public DateTime MinDate
        {
            get => _minDate;
            set => SetProperty(ref _minDate, value);
        }

        public DateTime MaxDate
        {
            get => _maxhDate;
            set => SetProperty(ref _maxhDate, value);
        }

        /// <summary>
        /// Every failed CanRegister check turns this on, and nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool ShowErrors
        {
            get => _showErrors;
            set => SetProperty(ref _showErrors, value);
        }

        public bool HidePassword
        {
            get => _hidePassword;
            set => SetProperty(ref _hidePassword, value);
        }

        public bool HideConfirmPassword
        {
            get => _hideConfirmPassword;
            set => SetProperty(ref _hideConfirmPassword, value);
        }

        public bool IsAcceptTermsAndConditions
        {
            get => _isAcceptTermsAndConditions;
            set => SetProperty(ref _isAcceptTermsAndConditions, value);
        }

        public bool IsAcceptPrivacy
        {
            get => _isAcceptPrivacy;
            set => SetProperty(ref _isAcceptPrivacy, value);
        }

        public GenderCat Gender
        {
            get => _gender;
            set
            {
                if ( SetProperty(ref _gender, value) )
                {
                    OnPropertyChanged(nameof(GenderString));
                }
            }
        }
        /// <summary>
        /// Code sent as the gender when registering: Female gives "M", Male gives "H", and any
        /// other value gives an empty string.
        /// </summary>
        public string GenderString
        {
            get
            {
                if ( Gender == GenderCat.Female )
                    return "M";
                if ( Gender == GenderCat.Male )
                    return "H";
                return "";
            }
        }

        /// <summary>
        /// Supplied from outside the view model. The date command invokes it when it is set and
        /// does nothing while it is null.
        /// </summary>
        public Action OpenDatePopup { get; set; }

        public Command OnBackCommand { get; }
        public Command OnShowPasswordCommand { get; }
        public Command OnShowConfirmPasswordCommand { get; }
        public Command OnFemaleCommand { get; }
        public Command OnMaleCommand { get; }
        public Command OnAcceptTermsAndConditionsCommand { get; }
        public Command OnRegisterCommand { get; }
        public Command TermsPrivacyCommand { get; }
        public Command OnAcceptPrivacyCommand { get; }
        public Command OnShowDatePopupComand { get; }

        void ExecuteSHowDatePopupCommand(object obj)
        {
            OpenDatePopup?.Invoke();
        }
        /// <summary>
        /// The pop is started without being awaited, so the method returns before navigation
        /// completes.
        /// </summary>
        void ExecuteBack(object obj)
        {
            Shell.Current.Navigation.PopAsync(true);
        }

        void ExecuteShowPassword(object obj)
        {
            HidePassword = !HidePassword;
        }

        void ExecuteShowConfirmPassword(object obj)
        {
            HideConfirmPassword = !HideConfirmPassword;
        }

        void ExecuteFemaleCommand(object obj)
        {
            Gender = GenderCat.Female;
        }

        void ExecuteMaleCommand(object obj)
        {
            Gender = GenderCat.Male;
        }

        void ExecuteAcceptTermsAndConditions(object obj)
        {
            IsAcceptTermsAndConditions = !IsAcceptTermsAndConditions;
        }

        void ExecuteAcceptPrivacy(object obj)
        {
            IsAcceptPrivacy = !IsAcceptPrivacy;
        }

        /// <summary>
        /// The parameter comes from the binding: "1" opens the terms page, "2" opens the privacy
        /// policy page, and any other value does nothing.
        /// </summary>
        async void ExecuteTermsPrivacyCommand(string obj)
        {
            if ( obj == "1" )
            {
                await Shell.Current.Navigation.PushAsync(new TermsPage( ContentPageType.TermsAndCOnditions));
            }
            else if ( obj == "2" )
            {
                await Shell.Current.Navigation.PushAsync(new TermsPage(ContentPageType.PrivacyPolicy));
            }
        }

        /// <summary>
        /// Connectivity is checked before validation. An offline user therefore gets only the
        /// no-internet alert, even when the form is also incomplete.
        /// </summary>
        async void ExecuteRegister(object obj)
        {
            if ( !App.IsInternetAvailable )
            {
                await AlertManager.NoInternetAlertAsync();
                return;
            }
            if ( await CanRegister() )
            {
                IsBusy = true;
                // The response carries the success flag and the error text used below. On success
                // it is handed to App.SaveLoginInfo before the profile update runs.
                var response = await AuthFirebaseManager.RegisterWithEmailAndPasswordAsync(Email, Password);
                if ( response.SuccessfullLogin )
                {
                    App.SaveLoginInfo(response);
                    // Joins the three name parts with single spaces and trims both ends, so "A",
                    // "B", "C" gives "A B C". Spaces inside a part are kept.
                    var displayUserName = $"{Name} {FatherLastName} {MotherLastName}"?.Trim();
                    // Sends the name parts, GenderString and the dd/MM/yyyy BirthDateString, with
                    // empty strings and false for the remaining arguments. The call's return value
                    // is not read.
                    await AuthFirebaseManager.Instance.UpdateCurrentUserInformationAsync(displayUserName, "", Name, FatherLastName, MotherLastName, "", "", GenderString, BirthDateString, "", "", false);

                    // Cleared before the success alert is awaited, so the busy indicator is not
                    // left up while the alert is open.
                    IsBusy = false;
                    await AlertManager.ShowAlert(AppResources.RegisterOkAlertTitle, AppResources.RegisterOkMessage, ok: AppResources.StringOK, alertType: AlertManager.AlertType.NotShowIconClose);

                    // AppMobileSettings.OpenWalkthrough picks the next page. If pushing either
                    // page throws, the exception is discarded and App.LogIn is awaited instead.
                    try
                    {
                        if ( AppMobileSettings.OpenWalkthrough )
                        {
                            await Shell.Current.Navigation.PushAsync(new WalkthroughPage());
                        }
                        else
                        {
                            await Shell.Current.Navigation.PushAsync(new MisGustosPage());
                        }
                    }
                    catch(Exception ex)
                    {
                        _ = ex;
                        await App.LogIn();
                    }
                }
                else if ( !string.IsNullOrWhiteSpace(response.ErrorMessage) )
                {
                    // Both failure branches clear IsBusy and show response.ErrorMessage under the
                    // register title. The last branch is reached only when that message is blank.
                    IsBusy = false;
                    await AlertManager.ShowAlert(AppResources.RegisterAlertTitle, response.ErrorMessage, ok: AppResources.StringOK);
                }
                else
                {
                    IsBusy = false;
                    await AlertManager.ShowAlert(AppResources.RegisterAlertTitle, response.ErrorMessage, AppResources.StringOK);
                }


            }
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: any blank field, then email
        /// format, then the password rule, then the password match, then the two consent flags.
        /// Each failure sets ShowErrors and shows a single alert, so the user sees one problem per
        /// attempt.
        /// </summary>
        async Task<bool> CanRegister()
        {

            if ( string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(FatherLastName) || string.IsNullOrWhiteSpace(MotherLastName) || string.IsNullOrWhiteSpace(Email) || string.IsNullOrWhiteSpace(Password) || string.IsNullOrWhiteSpace(ConfirmPassword))
            {
                ShowErrors = true;
                await AlertManager.ShowAlert(AppResources.RegisterAlertTitle, AppResources.RegisterMissFieldsMessage, AppResources.CloseTitle);
                return false;
            }

            if ( !Email.ValidateEmail(out string emailMessage) )
            {
                ShowErrors = true;
                await AlertManager.ShowAlert(AppResources.RegisterAlertTitle, emailMessage, AppResources.CloseTitle);
                return false;
            }

            // When the password breaks the rule, IsValidConfirmPassword still reports whether the
            // two entries match. For example, with both entries "abc", IsValidPassword becomes
            // false and IsValidConfirmPassword becomes true.
            if ( !Password.ValidatePassword("Contraseña", out string passwordMessage) )
            {
                ShowErrors = true;
                IsValidPassword = false;
                IsValidConfirmPassword = Password == ConfirmPassword;

                await AlertManager.ShowAlert(AppResources.RegisterAlertTitle, passwordMessage, AppResources.CloseTitle);
                return false;
            }

            // Reached only when the password rule passed. A mismatch below therefore leaves
            // IsValidPassword true and IsValidConfirmPassword false.
            IsValidPassword = true;

            if ( Password != ConfirmPassword )
            {
                ShowErrors = true;
                IsValidConfirmPassword = false;

                await AlertManager.ShowAlert(AppResources.RegisterAlertTitle, AppResources.PasswordAndConfirmPasswordMustCoincideMessage, AppResources.CloseTitle);
                return false;
            }

            IsValidConfirmPassword = true;

            // When both boxes are unchecked, one combined message is shown. Only when exactly one
            // is missing do the two checks below show the specific message, with privacy checked
            // before terms.
            if ( !IsAcceptTermsAndConditions && !IsAcceptPrivacy )
            {
                ShowErrors = true;
                await AlertManager.ShowAlert(AppResources.RegisterAlertTitle, AppResources.MustAcceptTermsAndConditionsPrivacyMessage, AppResources.CloseTitle);
                return false;
            }

            if ( !IsAcceptPrivacy )
            {
                ShowErrors = true;
                await AlertManager.ShowAlert(AppResources.RegisterAlertTitle, AppResources.MustAcceptPrivacyMessage, AppResources.CloseTitle);
                return false;
            }

            if ( !IsAcceptTermsAndConditions )
            {
                ShowErrors = true;
                await AlertManager.ShowAlert(AppResources.RegisterAlertTitle, AppResources.MustAcceptTermsAndConditionsMessage, AppResources.CloseTitle);
                return false;
            }

            return true;
        }
    }
}
