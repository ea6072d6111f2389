/*
 * Bootstraps the Xamarin.Forms app: the constructor sets up the Sharpnado libraries, string
 * resources and the es-MX culture, then StartApp picks one of three shells from stored login and
 * guest flags and navigates to "//home" or "//login". LogIn, LogInAsGuest and LogOut later swap
 * MainPage for another shell the same way. Each new shell must be assigned before Shell.Current is
 * used, because the following steps act on it. Static fields hold app-wide state, including the
 * Favs list that UpdateFavs reconciles with a server response. LoadStores registers store
 * geofences behind a remote config flag and location permission.
 */
using System;
using Caldeno.Resx;
using Caldeno.Services;
using Caldeno.Views.Navigation;
using LanbeLia.Helpers;
using LanbeLia.Models;
using LanbeLia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.FirebasePushNotification;
using Sharpnado.MaterialFrame;
using System.Collections.Generic;
using Caldeno.Models;
using Caldeno.Models.Api;
using System.Linq;
using Plugin.Geofence;

namespace Caldeno
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Static selection state shared across the app; both tab fields start on Home.
        /// </summary>
        public static Models.Tabs TabSelected = Models.Tabs.Home;
        public static Models.Tabs PrevTabSelected = Models.Tabs.Home;
        public static Models.Menus MenuSelected = Models.Menus.Home;
        public static Page LoadingPage { get; set; }
        /// <summary>
        /// Stays null until OnResume or UpdateFavs creates it, so readers elsewhere must allow for
        /// null.
        /// </summary>
        public static List<Recipe> Favs { get; set; }
        public static ShellNavigationState PrevNavState { get; set; }
        public App()
        {
            InitializeComponent();

            Sharpnado.Shades.Initializer.Initialize();

            Sharpnado.MaterialFrame.Initializer.Initialize();

            // Resources
            Resources["DefaultStringResources"] = new AppResources();

            // Cultura 
            AppResources.Culture = new CultureInfo("es-MX");



            // StartApp is async void, so the constructor returns before shell navigation and the
            // permission request finish.
            StartApp();
        }
        public static bool IsInternetAvailable
        {
            get
            {
                // Only full Internet access counts; any other NetworkAccess value returns false.
                return Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The Firebase push events are routed to PushNotificationHandler from OnStart rather
            // than from the constructor.
            CrossFirebasePushNotification.Current.OnTokenRefresh += PushNotificationHandler.OnTokenRefresh;
            CrossFirebasePushNotification.Current.OnNotificationReceived += PushNotificationHandler.OnNotificationReceived;
            CrossFirebasePushNotification.Current.OnNotificationOpened += PushNotificationHandler.OnNotificationOpened;
            CrossFirebasePushNotification.Current.OnNotificationAction += PushNotificationHandler.OnNotificationAction;
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Recreates the favourites list if it is still null when the app resumes.
            if(Favs == null)
            {
                Favs = new List<Recipe>();
            }
        }

        async void StartApp()
        {
            // Login wins over guest: if both flags are set, the full AppShell is chosen.
            if (AppMobileSettings.IsLogin)
            {
                MainPage = new AppShell();
            }
            else if (AppMobileSettings.IsGuestUser)
            {
                MainPage = new AppShellGuest();
            }
            else
            {
                MainPage = new AppShellLogin();
            }
            App.Current.MainPage.SetValue(NavigationPage.BarTextColorProperty, Color.White);

            // Shell.Current is now the shell assigned above, so the flyout setting and route apply
            // to it.
            if (AppMobileSettings.IsLogin || AppMobileSettings.IsGuestUser)
            {
                Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
                await Shell.Current.GoToAsync("//home");
                PushNotificationHandler.SubscribeUser();
                // Not awaited, so store loading runs on in the background while startup continues.
                LoadStores();
            }
            else
            {
                Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
                await Shell.Current.GoToAsync("//login");
            }

            // Runs in every branch, including the login screen, after the first navigation.
            await CheckAndRequestLocationPermissions();
        }

        public static async Task LogIn()
        {
            AppMobileSettings.IsLogin = true;
            // A fresh login clears the quiz flag before the shell is built.
            AppMobileSettings.HasAnswerQuiz = false;


            // The shell must be replaced first, because the lines below act on Shell.Current.
            Current.MainPage = new AppShell();

            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
            PushNotificationHandler.SubscribeUser();
            await Shell.Current.GoToAsync("//home");
            LoadStores();
        }

        public static async Task LogInAsGuest()
        {
            AppMobileSettings.IsGuestUser = true;
            Current.MainPage = new AppShellGuest();
            Shell.Current.FlyoutBehavior = FlyoutBehavior.Flyout;
            await Shell.Current.GoToAsync("//home");
            LoadStores();
        }

        /// <summary>
        /// Any exception is swallowed, and the steps after it are skipped; for example, if
        /// LogOutAsync throws, the login shell is never shown.
        /// </summary>
        public static async void LogOut()
        {
            try
            {
                PushNotificationHandler.UnSubscribeUser();
                AppMobileSettings.IsLogin = false;
                AppMobileSettings.IsAppleLoginIn = false;
                AppMobileSettings.IsGoogleLoginIn = false;
                AppMobileSettings.IsFacebookLoginIn = false;
                AppMobileSettings.IsGuestUser = false;

                // Secure values are cleared after every login flag has been reset to false.
                AppMobileSettings.ClearAllSecure();
                await AuthFirebaseManager.Instance.LogOutAsync();
                Current.MainPage = new AppShellLogin();

                Shell.Current.FlyoutBehavior = FlyoutBehavior.Disabled;
                await Shell.Current.GoToAsync("//login");
            }
            catch
            {
            }
        }

        public static void SaveLoginInfo(FirebaseLoginResponse firebaseLoginResponse)
        {
            // A failed login changes nothing; on success, a null UserLoggedIn stores a null id and
            // passes a null token.
            if (firebaseLoginResponse.SuccessfullLogin)
            {
                AppMobileSettings.UserId = firebaseLoginResponse.UserLoggedIn?.Id;
                SessionManager.Instance.SetTokenValue(firebaseLoginResponse.UserLoggedIn?.IdToken);
            }
        }

        /// <summary>
        /// Reconciles Favs with the server list in two passes: first remove local entries missing
        /// from the response, then add response entries not yet present. For example, local ids
        /// {1,2} and response ids {2,3} give {2,3}. A failed response leaves Favs as it was.
        /// </summary>
        public static void UpdateFavs(Response<RecipesDataResponse, ErrorResponse> favs)
        {
            try
            {
                if (Favs == null)
                {
                    Favs = new List<Recipe>();
                }

                if (favs.IsSuccess)
                {
                    // i advances only when an item is kept, because RemoveAt shifts the next item
                    // into slot i.
                    for (int i = 0; i < Favs?.Count;)
                    {
                        // If Data is null, the null-conditional result is null rather than false,
                        // so nothing is removed.
                        if (favs.SuccessResponse?.Data?.Any(r => r.Receta?.Id == Favs?[i]?.Id) == false)
                        {
                            Favs?.RemoveAt(i);
                        }
                        else
                        {
                            i++;
                        }
                    }

                    // A null Data makes the comparison false, so no items are added.
                    if (favs.SuccessResponse?.Data?.Count > 0)
                    {
                        foreach (FavRecipeDataResponse r in favs.SuccessResponse?.Data)
                        {
                            if (Favs?.Any(i => i.Id == r.Receta?.Id) == false)
                            {
                                // New entries are built with a zero Thickness.
                                Favs?.Add(Recipe.FromRecipeModel(r, new Thickness(0)));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

        }

        public static async void GoToChangePassword()
        {
            // Pushes the reset page only if it is not already on the stack and both flags are set;
            // clearing ResetPassword first makes the push happen once.
            if (
                !Shell.Current.Navigation.NavigationStack.Any(p => p is RestorePasswordPage) &&
                AppMobileSettings.AppearingLogin && AppMobileSettings.ResetPassword
            )
            {
                AppMobileSettings.ResetPassword = false;
                await Shell.Current.Navigation.PushAsync(new RestorePasswordPage());
            }
        }

        public static async void NavigateTo()
        {
            // Same push as GoToChangePassword, but with no stack or AppearingLogin check.
            if (AppMobileSettings.ResetPassword)
            {
                AppMobileSettings.ResetPassword = false;
                await Shell.Current.Navigation.PushAsync(new RestorePasswordPage());
            }
        }

        public static async Task LoadStores()
        {
            // If location is enabled and geofences are monitored, all existing regions are stopped
            // so they can be registered again below; otherwise permissions are requested.
            CrossGeofence.Current.IsLocationEnabled(async isEnabled =>
            {
                if (isEnabled && CrossGeofence.Current.IsMonitoring)
                {
                    CrossGeofence.Current.StopMonitoringAllRegions();
                }
                else
                {
                    await CheckAndRequestLocationPermissions();
                }
            });

            // Remote config must be fetched and activated before the flag is read, or a stale
            // value could decide it.
            await RemoteConfigManager.Instance.FetchAndActivateAsync();

            if (await RemoteConfigManager.Instance.GetAsync<bool>("enable_geofence_pesto"))
            {
                if (await CheckAndRequestLocationPermissions())
                {
                    List<GeofenceCircularRegion> geofenceRegions = new List<GeofenceCircularRegion>();

                    try
                    {
                        // Any failure while fetching or reading stores lands in the empty catch;
                        // regions added before the failure are kept.
                        var locations = await SessionManager.Instance.GetStoresLocations();

                        foreach (var store in locations.SuccessResponse)
                        {
                            // NotifyOnEntry is true only when NotificationOnEntry is exactly "si";
                            // exit and stay notifications are off.
                            geofenceRegions.Add(new GeofenceCircularRegion(
                            store.Id, store.GeoLocalizacion.Latitude, store.GeoLocalizacion.Longitude, store.GeoLocalizacion.Radius, true, true, false, true, true, true, true, true)
                            {
                                NotifyOnEntry = store.NotificationOnEntry == "si",
                                NotifyOnExit = false,
                                NotifyOnStay = false,
                                ShowNotification = true,
                                ShowEntryNotification = true,
                                ShowExitNotification = false,
                                ShowStayNotification = false,
                                NotificationEntryMessage = store.NotificationEntryMessage,
                                Persistent = true,
                                StayedInThresholdDuration = TimeSpan.FromSeconds(1)
                            });
                        }
                    }
                    catch (Exception)
                    {

                    }

                    // Monitoring starts only if location is enabled and at least one region was
                    // built.
                    CrossGeofence.Current.IsLocationEnabled(isEnabled =>
                    {
                        if (isEnabled)
                        {
                            if (geofenceRegions?.Count > 0)
                            {
                                CrossGeofence.Current.StartMonitoring(geofenceRegions);
                            }
                        }
                    });
                }
            }
        }

        public static async Task<bool> CheckAndRequestLocationPermissions()
        {
            // The result is true if either permission is granted; a request happens only when
            // neither is.
            var locAlwaysStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationAlways>();
            var locWhenInUseStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
            if (locAlwaysStatus != Xamarin.Essentials.PermissionStatus.Granted &&
                locWhenInUseStatus != Xamarin.Essentials.PermissionStatus.Granted)
            {
                // Using the main thread because this will happen asynchronously in background
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    // LocationAlways is requested first, then LocationWhenInUse, one after the
                    // other.
                    locAlwaysStatus = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationAlways>();
                    locWhenInUseStatus = await Xamarin.Essentials.Permissions.RequestAsync<Xamarin.Essentials.Permissions.LocationWhenInUse>();
                });
            }

            return locAlwaysStatus == Xamarin.Essentials.PermissionStatus.Granted ||
                locWhenInUseStatus == Xamarin.Essentials.PermissionStatus.Granted;
        }
    }
}
