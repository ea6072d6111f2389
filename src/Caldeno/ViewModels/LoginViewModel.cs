/*
 * Runs the sign-in screen: it checks email and password input, starts guest, email, Google,
 * Facebook or Apple sign-in, and passes each route's Firebase result to OnLoginCompleted. The
 * social callbacks go on only when the provider reports a signed-in user with a non-blank token,
 * which they then exchange through AuthFirebaseManager. OnLoginCompleted stores the login, sets a
 * provider flag in AppMobileSettings and picks the next screen: guest entry, walkthrough, taste
 * selection or the main app. On failure it shows an alert titled by login type and signs out any
 * Firebase user still present. The AppMobileSettings flags are state shared with OnAppearing and
 * OnDisappearing.
 */
using System;
using LanbeLia.Models;
using LanbeLia.Services;
using Caldeno.Helpers;
using System.Threading.Tasks;
using Caldeno.Resx;
using Caldeno.Models.Api;
using Xamarin.Forms;
using LanbeLia.Helpers;

namespace Caldeno.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
        /// <summary>
        /// Starts false and is flipped only by ExecuteShowHidePasswordCommand.
        /// </summary>
        bool _isShowPassword = false;
        /// <summary>
        /// Email and password start as empty strings; CanExecuteLogin treats empty and
        /// whitespace-only values alike as missing.
        /// </summary>
        string _email = string.Empty;
        string _password = string.Empty;

        public LoginViewModel()
        {
            // Each command is built once here and exposed through get-only properties, so bindings
            // keep the same instances for the page's lifetime.
            OnLoginCommand = new Command(ExecuteLogin);
            OnRecoverPasswordCommand = new Command(ExecuteRecoverPassword);
            OnRegisterCommand = new Command(ExecuteRegisterCommand);
            OnShowHidePasswordCommand = new Command(ExecuteShowHidePasswordCommand);
            OnGoogleLoginCommand = new Command(ExecuteOnGoogleLoginComand);
            OnFacebookLoginCommand = new Command(ExecuteOnFacebookLoginComand);
            OnAppleLoginCommand = new Command(ExecuteOnAppleLoginComand);
            OnLoginGuestCommand = new Command(ExecuteLoginGuestCommand);
        }

        /// <summary>
        /// A pending reset request takes precedence over the normal appearing path.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();

            if (AppMobileSettings.ResetPassword)
            {
                // The flag is cleared before the push, so coming back to this page does not open
                // the restore page again; the early return leaves AppearingLogin unchanged.
                AppMobileSettings.ResetPassword = false;
                await Shell.Current.Navigation.PushAsync(new Views.Navigation.RestorePasswordPage());
                return;
            }

            // Marks the login page as visible; OnDisappearing sets it back to false.
            AppMobileSettings.AppearingLogin = true;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            AppMobileSettings.AppearingLogin = false;
        }

        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        public bool IsShowPassword
        {
            get => _isShowPassword;
            set => SetProperty(ref _isShowPassword, value);
        }

        public bool IsAppleLoginAvailable
        {
            get
            {
                // Yields false when AppleManager.Instance is null as well as when native sign-in
                // is unavailable.
                return AppleManager.Instance?.IsAppleNativeAvailable ?? false;
            }
        }

        public ColumnDefinitionCollection ColumnsSocialNetworks
        {
            get
            {
                // A new collection of two equal star-width columns is built on every read;
                // FacebookColumn (0) and GoogleColumn (1) index into it.
                ColumnDefinitionCollection columns = new ColumnDefinitionCollection();
                columns.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                columns.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                return columns;
            }
        }

        public int FacebookColumn { get { return 0; } }
        public int GoogleColumn { get { return 1; } }


        public Command OnRecoverPasswordCommand { get; }
        public Command OnRegisterCommand { get; }
        public Command OnShowHidePasswordCommand { get; }
        public Command OnLoginCommand { get; }
        public Command OnLoginGuestCommand { get; }
        public Command OnGoogleLoginCommand { get; }
        public Command OnFacebookLoginCommand { get; }

        public Command OnAppleLoginCommand { get; }

        void ExecuteShowHidePasswordCommand(object obj)
        {
            IsShowPassword = !IsShowPassword;
        }

        async void ExecuteRegisterCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new Views.Navigation.RegisterPage());
        }

        async void ExecuteRecoverPassword(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new Views.Navigation.RecoverPasswordPage());
        }

        /// <summary>
        /// On an exception IsBusy is cleared so the page becomes usable again; on a normal return
        /// OnLoginCompleted decides how IsBusy ends.
        /// </summary>
        async void ExecuteLoginGuestCommand(object obj)
        {
            try
            {
                IsBusy = true;

                FirebaseLoginResponse firebaseLoginResponse = await AuthFirebaseManager.LoginAsGuestAsync();

                OnLoginCompleted(LoginAsType.Guest, firebaseLoginResponse);
            }
            catch(Exception)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Connectivity is checked first, then the fields, and only after both pass is IsBusy set,
        /// so those alerts appear without the busy state.
        /// </summary>
        async void ExecuteLogin(object obj)
        {
            if (!App.IsInternetAvailable)
            {
                await AlertManager.NoInternetAlertAsync();
                return;
            }

            if (!await CanExecuteLogin(null))
                return;

            IsBusy = true;

            FirebaseLoginResponse firebaseLoginResponse = await AuthFirebaseManager.LoginWithEmailAndPasswordAsync(Email, Password);

            OnLoginCompleted(LoginAsType.EmailAndPassword, firebaseLoginResponse);
        }

        /// <summary>
        /// Shows an alert for the first missing field and returns false; because email is checked
        /// first, with both fields blank only the email alert appears.
        /// </summary>
        async Task<Boolean> CanExecuteLogin(object arg)
        {
            if (string.IsNullOrWhiteSpace(Email))
            {
                await AlertManager.ShowAlert(AppResources.SignInTitle,
                AppResources.EmailMissMessage, AppResources.CloseTitle, AlertManager.AlertType.Standard);
                return false;
            }

            if (string.IsNullOrWhiteSpace(Password))
            {
                await AlertManager.ShowAlert(AppResources.SignInTitle,
                    AppResources.PasswordMissMessage, AppResources.CloseTitle, AlertManager.AlertType.Standard);
                return false;
            }
            return true;
        }

        async void ExecuteOnGoogleLoginComand(object obj)
        {
            // Only NetworkAccess.Internet counts as online here; any other access level shows the
            // no-internet alert. The Google result arrives later through OnGoogleLoginComplete.
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                GoogleManager.Instance.LogIn(OnGoogleLoginComplete);
            else
            {
                await AlertManager.NoInternetAlertAsync();
            }
        }


        async void OnGoogleLoginComplete(GoogleLoginResponse glr)
        {
            // Requires a signed-in user with a non-blank IdToken; the AccessToken is passed on as
            // is and may be null.
            if (glr.UserLoggedIn != null && !string.IsNullOrWhiteSpace(glr?.UserLoggedIn?.IdToken))
            {
                FirebaseLoginResponse firebaseLoginResponse = await AuthFirebaseManager.LoginWithGoogleAsync(glr.UserLoggedIn?.IdToken, glr.UserLoggedIn?.AccessToken);
                OnLoginCompleted(LoginAsType.Google, firebaseLoginResponse);
            }
            else
            {
                await AlertManager.ShowAlert(AppResources.GoogleLoginString,
                        AppResources.GoogleNoLoginMessage, AppResources.CloseTitle, AlertManager.AlertType.Standard);
            }
        }


        async void ExecuteOnFacebookLoginComand(object obj)
        {
            // The Facebook result arrives through the OnFacebookLoginComplete callback passed to
            // Login.
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                FacebookManager.Instance.Login(OnFacebookLoginComplete);
            else
            {
                await AlertManager.NoInternetAlertAsync();
            }
        }

        async void OnFacebookLoginComplete(FacebookLoginResponse flr)
        {
            // Facebook supplies a single Token, which is the only value sent to Firebase.
            if (flr.UserLoggedIn != null && !string.IsNullOrWhiteSpace(flr.UserLoggedIn?.Token))
            {
                FirebaseLoginResponse firebaseLoginResponse = await AuthFirebaseManager.LoginWithFacebookAsync(flr.UserLoggedIn?.Token);
                OnLoginCompleted(LoginAsType.Facebook, firebaseLoginResponse);
            }
            else
            {
                await AlertManager.ShowAlert(AppResources.FacebookLoginTitle,
                        AppResources.FacebookNoLoginMessage, AppResources.CloseTitle, AlertManager.AlertType.Standard);
            }
        }

        async void ExecuteOnAppleLoginComand(object obj)
        {
            // Unlike Google and Facebook, the Apple result is awaited here and then handed to
            // OnAppleLoginComplete directly.
            if (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet)
                OnAppleLoginComplete(await AppleManager.Instance.SignInAsync());
            else
            {
                await AlertManager.NoInternetAlertAsync();
            }
        }

        async void OnAppleLoginComplete(AppleLoginResponse alr)
        {
            // As with Google, IdToken must be non-blank, while AccessToken may be null.
            if (alr.UserLoggedIn != null && !string.IsNullOrWhiteSpace(alr.UserLoggedIn?.IdToken))
            {
                FirebaseLoginResponse firebaseLoginResponse = await AuthFirebaseManager.LoginWithAppleAsync(alr.UserLoggedIn?.IdToken, alr.UserLoggedIn?.AccessToken);
                OnLoginCompleted(LoginAsType.Apple, firebaseLoginResponse);
            }
            else
            {
                await AlertManager.ShowAlert(AppResources.AppleLoginTitle,
                        AppResources.AppleNoLoginMessage, AppResources.CloseTitle, AlertManager.AlertType.Standard);
            }
        }

        /// <summary>
        /// Shared end point for every sign-in route: loginAsType selects the provider flag on
        /// success and the alert title on failure.
        /// </summary>
        async void OnLoginCompleted(LoginAsType loginAsType, FirebaseLoginResponse firebaseLoginResponse)
        {
            if (firebaseLoginResponse.SuccessfullLogin)
            {
                // Login info is saved before any flags change or any navigation starts.
                App.SaveLoginInfo(firebaseLoginResponse);

                // Only the flag for the matching provider is set below; the other provider flags
                // are not cleared here.
                AppMobileSettings.IsGuestUser = false;

                // EmailAndPassword and Firebase have no case, so they leave every provider flag as
                // it was.
                switch(loginAsType)
                {
                    case LoginAsType.Google:
                        AppMobileSettings.IsGoogleLoginIn = true;
                        break;
                    case LoginAsType.Facebook:
                        AppMobileSettings.IsFacebookLoginIn = true;
                        break;
                    case LoginAsType.Apple:
                        AppMobileSettings.IsAppleLoginIn = true;
                        break;
                    case LoginAsType.Guest:
                        AppMobileSettings.IsGuestUser = true;
                        break;
                }

                // This reads the stored setting, not loginAsType. The flag is reset above, so
                // only a guest sign-in takes this route.
                if (AppMobileSettings.IsGuestUser)
                {
                    await App.LogInAsGuest();
                    return;
                }

                try
                {
                    // The walkthrough comes before the taste check; IsBusy is cleared first
                    // because navigation continues on a pushed page instead of App.LogIn.
                    if (AppMobileSettings.OpenWalkthrough)
                    {
                        IsBusy = false;
                        await Shell.Current.Navigation.PushAsync(new Views.Navigation.Walkthrough.WalkthroughPage());
                        return;
                    }

                    // An empty taste list sends the user to MisGustosPage before entering the app.
                    var tastesResponse = await SessionManager.Instance.GetMyTastes();

                    if (tastesResponse.IsSuccess)
                    {
                        // Null-conditional access makes this true only for a non-null, empty list:
                        // with Data null the left side is null, not 0, so the flow falls through
                        // to App.LogIn.
                        if (tastesResponse.SuccessResponse?.Data?.Count == 0)
                        {
                            IsBusy = false;

                            // Waits half a second after clearing IsBusy before pushing the taste
                            // page.
                            await Task.Delay(TimeSpan.FromSeconds(0.5));
                            await Shell.Current.Navigation.PushAsync(new Views.Navigation.MisGustosPage());
                            return;
                        }
                    }

                    // Also reached when the taste request is not successful or returns at least
                    // one item.
                    await App.LogIn();
                }
                catch (Exception)
                {
                    // Any exception from the walkthrough push or the taste lookup still completes
                    // sign-in through App.LogIn.
                    await App.LogIn();
                }
            }
            else
            {
                IsBusy = false;
                // Default alert title, kept when loginAsType matches no case below.
                var loginAsResolved = "Iniciar sesión";

                switch (loginAsType)
                {
                    case LoginAsType.Guest:
                        loginAsResolved = "Iniciar sesión como invitado";
                        break;
                    case LoginAsType.EmailAndPassword:
                        loginAsResolved = "Iniciar sesión en el server";
                        break;
                    case LoginAsType.Apple:
                        loginAsResolved = "Iniciar sesión con apple en el server";
                        break;
                    case LoginAsType.Google:
                        loginAsResolved = "Iniciar sesión con google en el server";
                        break;
                    case LoginAsType.Facebook:
                        loginAsResolved = "Iniciar sesión con facebook en el server";
                        break;
                    case LoginAsType.Firebase:
                        loginAsResolved = "Iniciar sesión.";
                        break;


                }

                // The provider's error text is shown when present; otherwise a fixed fallback
                // message is used.
                if (!string.IsNullOrWhiteSpace(firebaseLoginResponse.ErrorMessage))
                    await AlertManager.ShowAlert(loginAsResolved,
                        firebaseLoginResponse.ErrorMessage, AppResources.StringOK, AlertManager.AlertType.Standard);
                else
                    await AlertManager.ShowAlert(loginAsResolved,
                        "No se pudo iniciar sesión. Codigo -1", AppResources.StringOK, AlertManager.AlertType.Standard);

                // Signs out any Firebase user still set after the failed attempt, so the next
                // attempt begins with no current user.
                if (AuthFirebaseManager.Instance.HasCurrentUser)
                    AuthFirebaseManager.Instance.LogOut();
            }
        }
    }
}
