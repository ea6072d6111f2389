/*
 * Holds the signed-in user's profile for an editing page. Fields are first filled from locally
 * saved settings, then refreshed from a Firebase user record and written back to those settings.
 * The birth date has a lock flag: while unlocked the date picker may open, and a successful save
 * with a changed date locks it. A load runs in the constructor and again on each later OnAppearing
 * once the first load has completed, and a new load is skipped while one is still pending. Saving
 * requires a name, sends every field to the auth manager and, on success, copies the fields into
 * the settings.
 */
using System;
using System.Globalization;
using Caldeno.Helpers;
using Caldeno.Models;
using LanbeLia.Helpers;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using AlertType = Caldeno.Helpers.AlertManager.AlertType;

namespace Caldeno.ViewModels
{
    public class ProfileViewModel : BaseViewModel
    {
        #region private variables
        /// <summary>
        /// Set by LoadDataAsync and cleared only in OnCompleted, so it spans the whole remote
        /// fetch.
        /// </summary>
        private bool _loadingData;
        private string _name = "";
        private string _fatherLastName = "";
        private string _motherLastName = "";
        private string _email = "";
        private string _phone = "";
        private string _genderString = "";
        private string _password = "";
        private string _birthdateString = "";
        private GenderCat _gender;
        private DateTime _birthDate;
        private DateTime _minDate;
        private DateTime _maxhDate;

        /// <summary>
        /// Birth date string as last loaded from the user record; BirthDate's setter compares the
        /// newly formatted date against it to set IsBirthDateChanged.
        /// </summary>
        private string _currentBirthDate = "";
        
        private bool _isBirthDateChanged;
        private bool _canChangeBirthDate;
        /// <summary>
        /// While this is true, BirthDate changes, including those made by Init and OnCompleted,
        /// leave BirthDateString and IsBirthDateChanged untouched.
        /// </summary>
        private bool _firstTimeOpenDatePicker = true;
        /// <summary>
        /// Cleared at the end of the first OnCompleted; until then OnAppearing does not start a
        /// load of its own.
        /// </summary>
        private bool _isFisrtTimeLoadData = true;

        #endregion

        /// <summary>
        /// Set from outside the view model; ExecuteEditBirthDateCommand invokes it with a null
        /// check, so leaving it unset only means the picker does not open.
        /// </summary>
        public Action OpenDatePicker { get; set; }
        public Action CloseDatePicker { get; set; }
        public ProfileViewModel()
        {
            OnGenderCommand = new Command<string>(ExecuteGenderCommand);
            UpdateProfileCommand = new Command(ExecuteUpdateProfileCommand);
            OnEditBirthDateCommand = new Command(ExecuteEditBirthDateCommand);
            // Init fills the fields synchronously from saved settings before the remote load
            // starts, so the page shows cached values first.
            Init();
            LoadDataAsync();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // The constructor already started the first load, so OnAppearing only reloads after
            // that first load has completed.
            if (!_isFisrtTimeLoadData)
            {
              LoadDataAsync();  
            }
            
        }

        #region properites
        public bool IsSocialNetworkLogin
        {
            get
            {
                // True when any one of the three social login flags is set.
                return AppMobileSettings.IsFacebookLoginIn
                       || AppMobileSettings.IsGoogleLoginIn
                       || AppMobileSettings.IsAppleLoginIn;
            }
        }
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value);
            }
        }

        

        public string FatherLastName
        {
            get
            {
                return _fatherLastName;
            }
            set
            {
                SetProperty(ref _fatherLastName, value);
            }
        }
        public string MotherLastName
        {
            get
            {
                return _motherLastName;
            }
            set
            {
                SetProperty(ref _motherLastName, value);
            }
        }
        public string Email
        {
            get
            {
                return _email;
            }
            set
            {
                SetProperty(ref _email, value);
            }
        }

        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                SetProperty(ref _phone, value);
            }
        }
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                SetProperty(ref _password, value);
            }
        }

        public string BirthDateString
        {
            get
            {
                // Empty or whitespace values are shown as "Sin dato". The backing field stays
                // empty, and the save sends that field, not the placeholder.
                if (!string.IsNullOrWhiteSpace(_birthdateString))
                {
                    return _birthdateString;
                }
                return "Sin dato";
            }
            set
            {
                SetProperty(ref _birthdateString, value);
            }
        }

        public bool FirstTimeOpenDatePicker
        {
            get
            {
                return _firstTimeOpenDatePicker;
            }
            set
            {
                SetProperty(ref _firstTimeOpenDatePicker, value);
            }
        }
        public DateTime BirthDate
        {
            get
            {
                return _birthDate;
            }
            set
            {
                if (SetProperty(ref _birthDate, value))
                {
                    // Example: picking 5 March 1990 gives "05/03/1990". If _currentBirthDate is
                    // also "05/03/1990", IsBirthDateChanged becomes false; any other stored value
                    // makes it true.
                    if (!FirstTimeOpenDatePicker)
                    {
                        BirthDateString = value.ToString("dd/MM/yyyy", CultureInfo.CreateSpecificCulture("es-MX"));
                        IsBirthDateChanged = BirthDateString != _currentBirthDate;
                    }
                    
                }

            }
        }
        public bool IsBirthDateChanged
        {
            get
            {
                return _isBirthDateChanged;
            }
            set
            {
                SetProperty(ref _isBirthDateChanged, value);
            }
        }
        public bool CanChangeBirthDate
        {
            get
            {
                return _canChangeBirthDate;
            }
            set
            {
                SetProperty(ref _canChangeBirthDate, value);
            }
        }

        public DateTime MinDate
        {
            get
            {
                return _minDate;
            }
            set
            {
                SetProperty(ref _minDate, value);
            }
        }
        public DateTime MaxDate
        {
            get
            {
                return _maxhDate;
            }
            set
            {
                SetProperty(ref _maxhDate, value);
            }
        }

        public string GenderString
        {
            get
            {
                return _genderString;
            }
            set
            {
                SetProperty(ref _genderString, value);
            }
        }
        public Command OnGenderCommand { get; }
        public Command UpdateProfileCommand { get; }
        public Command OnEditBirthDateCommand { get; }
        #endregion

        
        #region methods
        void Init()
        {
            Name = AppMobileSettings.UserName;
            FatherLastName = AppMobileSettings.UserFatherLastName;
            MotherLastName = AppMobileSettings.UserMotherLastName;
            Email = AppMobileSettings.UserEmail;
            Phone = AppMobileSettings.UserPhone;
            GenderString = AppMobileSettings.UserGender;
            BirthDateString = AppMobileSettings.UserBirthdate;
            // A stored "1" means the date is locked; any other value, null included, allows
            // changes. The backing field is assigned directly, so the CanChangeBirthDate setter
            // does not run here.
            _canChangeBirthDate = AppMobileSettings.UserCanChangeBirthDate != "1";


            // The picker range runs from 100 years before now up to now, so a future birth date
            // cannot be chosen.
            MinDate = DateTime.Now.ToLocalTime().AddYears(-100);
            MaxDate = DateTime.Now.ToLocalTime();
            if (_canChangeBirthDate)
            {
                // The getter turns a missing date into "Sin dato", so that placeholder is what
                // marks no date here; the picker then starts at today.
                if (string.IsNullOrWhiteSpace(BirthDateString) || BirthDateString == "Sin dato")
                {
                    BirthDate = MaxDate;
                }
                else
                {
                    // TryParse uses the current culture: "05/03/1990" reads as 5 March under a
                    // day-first culture. A string that does not parse leaves BirthDate at its
                    // default.
                    if (DateTime.TryParse(BirthDateString, out var date))
                    {
                        BirthDate = date;
                    }
                }
            }
        }

        

        void ExecuteGenderCommand(string gender)
        {
            // Only lower-case "f" and "m" are recognised; any other argument leaves GenderString
            // unchanged.
            if (gender == "f")
            {
                GenderString = "F";
            }
            else if (gender == "m")
            {
                GenderString = "M";
            }
        }
        void ExecuteEditBirthDateCommand(object obj)
        {
            // The picker opens only while the birth date is unlocked and an OpenDatePicker action
            // has been supplied.
            if (CanChangeBirthDate)
            {
                OpenDatePicker?.Invoke();
            }
        }

        void LoadDataAsync()
        {
            // A call made while a fetch is still pending is dropped rather than queued.
            if(_loadingData){
                return;
            }
            

            _loadingData = true;
            if (IsSocialNetworkLogin)
            {
                // For social logins the display name from the auth profile is shown and saved at
                // once, before the user record arrives.
                Name = AppMobileSettings.UserName = AuthFirebaseManager.Instance.CurrentUserDisplayname;
            }
            
            // The result comes back through the OnCompleted callback; this method returns without
            // waiting for it.
            AuthFirebaseManager.GerUserInfoAsync(AppMobileSettings.UserId, OnCompleted);
            
            
            
        }

        /// <summary>
        /// With a record, fields come from it and are saved to settings. Without one, name, email
        /// and phone fall back to the auth profile and the remaining fields keep their current
        /// values.
        /// </summary>
        void OnCompleted(CaldeNoFirebaseUser user)
        {
            if (user != null)
            {
                // Name falls back in order: trimmed record name, auth display name, auth email,
                // auth phone, then a label for the login provider. If all of these are missing, it
                // ends up null or empty.
                Name = user?.Name?.Trim();
                if (string.IsNullOrWhiteSpace(Name))
                {
                    Name = AuthFirebaseManager.Instance?.CurrentUserDisplayname;
                    if (string.IsNullOrWhiteSpace(Name))
                    {
                        Name = AuthFirebaseManager.Instance?.CurrentUserEmail;
                        if (string.IsNullOrWhiteSpace(Name))
                        {
                            Name = AuthFirebaseManager.Instance?.CurrentUserPhonenumber;
                            if (string.IsNullOrWhiteSpace(Name))
                            {
                                if (AppMobileSettings.IsFacebookLoginIn)
                                {
                                    Name = "Facebook user";
                                }
                                else if (AppMobileSettings.IsGoogleLoginIn)
                                {
                                    Name = "Google user";
                                }
                                else if (AppMobileSettings.IsAppleLoginIn)
                                {
                                    Name = "Apple user";
                                }
                            }

                        }
                    }
                }
                AppMobileSettings.UserName = Name;
                AppMobileSettings.UserFatherLastName = FatherLastName = user.FatherLastName;
                AppMobileSettings.UserMotherLastName = MotherLastName = user.MotherLastName;

                GenderString = AppMobileSettings.UserGender = user?.Gender;
                // The password field is set to a fixed text; nothing is read from the record for
                // it.
                Password = "password";


                Email = user?.Email;
                // Email and phone fall back to the auth profile when the record has none, and the
                // result is saved either way.
                if (string.IsNullOrWhiteSpace(Email))
                {
                    Email = AuthFirebaseManager.Instance.CurrentUserEmail;
                }
                AppMobileSettings.UserEmail = Email;

                Phone = user?.PhoneNumber;
                if (string.IsNullOrWhiteSpace(Phone))
                {
                    Phone = AuthFirebaseManager.Instance.CurrentUserPhonenumber;
                }
                AppMobileSettings.UserPhone = Phone;
                // The record's string form of the lock flag is saved, which Init reads as "1"
                // meaning locked on the next construction.
                AppMobileSettings.UserCanChangeBirthDate = user?.CanChangeBirthDateString;
                CanChangeBirthDate = user.CanChangeBirthDate;
                // The same record value becomes the shown string, the saved setting and the
                // baseline that later picker changes are compared against.
                _currentBirthDate = BirthDateString = AppMobileSettings.UserBirthdate = user?.BirthDate;
                if (user.CanChangeBirthDate)
                {
                    // Parsed only while changes are allowed, so the picker opens at the stored
                    // date; a locked date never updates BirthDate.
                    if (DateTime.TryParse(BirthDateString, out var birthdate))
                    {
                        BirthDate = birthdate;
                    }
                }


                    
                }
            else
            {
                Name = AppMobileSettings.UserName = AuthFirebaseManager.Instance.CurrentUserDisplayname;
                Email = AppMobileSettings.UserEmail = AuthFirebaseManager.Instance.CurrentUserEmail;
                Phone = AppMobileSettings.UserPhone = AuthFirebaseManager.Instance.CurrentUserPhonenumber;
            }
            // Both flags are cleared only here, so if the callback never runs, every later load is
            // skipped.
            _loadingData = false;
            _isFisrtTimeLoadData = false;
        }
        async void ExecuteUpdateProfileCommand(object obj)
        {
            // An empty name stops the save after an alert; no request is sent.
            if (string.IsNullOrWhiteSpace(Name))
            {
                await AlertManager.ShowAlert("TU INFO", "Nombre no puede estar vacio", "Ok", AlertType.Standard, false);
                return;
            }

            // Three cases: unlocked and unchanged sends "0" and stays unlocked; unlocked and
            // changed sends "1" to lock; already locked sends "1".
            var canBirthdateChanged = CanChangeBirthDate;
            if (CanChangeBirthDate && IsBirthDateChanged)
            {
                canBirthdateChanged = false;
            }
            // The raw _birthdateString is sent, so a missing date goes out as an empty string
            // rather than "Sin dato".
            if (await AuthFirebaseManager.Instance.UpdateCurrentUserInformationAsync(
                "",
                "",
                Name,
                FatherLastName,
                MotherLastName,
                Email,
                Phone,
                GenderString,
                _birthdateString,
                "",
                canBirthdateChanged ? "0" : "1",
                true))
            {
                await AlertManager.ShowAlert("TU INFO", "Se actualizo TU INFO con éxito", "Ok", AlertType.Standard, false);

                // The lock is applied locally only after the server call reports success.
                if (!canBirthdateChanged)
                {
                    CanChangeBirthDate = false;
                }
                AppMobileSettings.UserName = Name;
                AppMobileSettings.UserFatherLastName = FatherLastName;
                AppMobileSettings.UserMotherLastName = MotherLastName;
                AppMobileSettings.UserGender = GenderString;
                AppMobileSettings.UserEmail = Email;
                AppMobileSettings.UserPhone = Phone;
                AppMobileSettings.UserBirthdate = BirthDateString;
                // Stored in the same form Init reads: "1" when locked, "0" otherwise.
                AppMobileSettings.UserCanChangeBirthDate = !CanChangeBirthDate ? "1" : "0";
            }
            else
            {
                // On failure the settings keep their previous values, while the edited fields stay
                // on screen.
                await AlertManager.ShowAlert("TU INFO", "Lo sentimos, no se pudo actualizar TU INFO", "Ok", AlertType.Standard, false);
            }
        }
        
        #endregion methods

    }
}
