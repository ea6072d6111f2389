using System;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Caldeno.Services.Stub;
using DeviceStandIn;
using LanbeLia.Helpers;
using LanbeLia.Services;
using LanbeLia.Services.Geofence;
using Plugin.FirebasePushNotification;
using Plugin.Geofence;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Caldeno.Example
{
    /// <summary>
    /// The host's part, as MainActivity.OnCreate does it on a phone: Forms on the device stand-in,
    /// the platform services registered, then the app loaded and started.
    /// </summary>
    public static partial class AppHost
    {
        public static App App { get; private set; }

        public static MainThread MainThread => Platform.MainThread;

        // The platform services, as the Android part provides them; they live for the process.
        public static AuthFirebaseManagerStandIn Auth { get; } = new AuthFirebaseManagerStandIn();
        public static DBFirebaseManagerStandIn Database { get; } = new DBFirebaseManagerStandIn();
        public static RemoteConfigManagerStandIn RemoteConfig { get; } = new RemoteConfigManagerStandIn();
        public static GoogleManagerStandIn Google { get; } = new GoogleManagerStandIn();
        public static FacebookManagerStandIn Facebook { get; } = new FacebookManagerStandIn();
        public static AppleManagerStandIn Apple { get; } = new AppleManagerStandIn();
        public static LocalNotificationStandIn LocalNotification { get; } = new LocalNotificationStandIn();
        public static PushNotificationServiceStandIn NotificationCenter { get; } = new PushNotificationServiceStandIn();

        /// <summary>
        /// Starts the app on the main thread and returns once it is loaded and started. The app's
        /// REST calls go to apiEndPoint when one is given.
        /// </summary>
        public static Task<App> StartAsync(string apiEndPoint = null)
        {
            if (!string.IsNullOrEmpty(apiEndPoint))
            {
                LanbeLia.Helpers.Constants.ApiEndPoint = apiEndPoint;
            }
            Platform.Init("Shapes_Experimental");
            DependencyService.RegisterSingleton<IAuthFirebaseManager>(Auth);
            DependencyService.RegisterSingleton<IDBFirebaseManager>(Database);
            DependencyService.RegisterSingleton<IRemoteConfigManager>(RemoteConfig);
            DependencyService.RegisterSingleton<IGoogleManager>(Google);
            DependencyService.RegisterSingleton<IFacebookManager>(Facebook);
            DependencyService.RegisterSingleton<IAppleManager>(Apple);
            DependencyService.RegisterSingleton<ILocalNotification>(LocalNotification);
            DependencyService.RegisterSingleton<IPushNotificationService>(NotificationCenter);
            // As MainApplication and MainActivity do before the app loads: the push plugin, and the
            // geofence plugin with the app's listener.
            CrossFirebasePushNotification.Initialize();
            CrossGeofence.Initialize<CrossGeofenceListener>();
            return MainThread.InvokeAsync(() =>
            {
                var app = new App();
                App = app;
                ShowMainPage(app);
                app.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage))
                    {
                        ShowMainPage(app);
                    }
                };
                app.SendStart();
                // The plugin registers the device (autoRegistration) and its token arrives once the
                // app has started.
                Push.RegisterForPushNotifications();
                return app;
            });
        }

        /// <summary>
        /// The platform shows each new main page, which makes it appear.
        /// </summary>
        static void ShowMainPage(App app)
        {
            if (app.MainPage is Shell shell)
            {
                shell.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(Shell.CurrentState))
                    {
                        ShowShellContent(shell);
                    }
                };
                ShowShellContent(shell);
            }
            if (app.MainPage != null)
            {
                // As its renderer does, the platform takes the page on, so the page's own alerts
                // (DisplayAlert) reach the platform as Page.AlertSignalName messages.
                app.MainPage.IsPlatformEnabled = true;
            }
            app.MainPage?.SendAppearing();
        }

        /// <summary>
        /// As the shell's renderer does, the page of the current shell content is created when it
        /// is navigated to.
        /// </summary>
        static void ShowShellContent(Shell shell)
        {
            var content = shell.CurrentItem?.CurrentItem?.CurrentItem as IShellContentController;
            content?.GetOrCreateContent();
        }

        /// <summary>
        /// The page the user sees: the top popup, else the top modal page, else the shell's page.
        /// </summary>
        public static Page VisiblePage
        {
            get
            {
                var popup = PopupNavigation.Instance.PopupStack.LastOrDefault();
                if (popup != null)
                {
                    return popup;
                }
                var shell = App?.MainPage as Shell;
                var modal = shell?.Navigation.ModalStack.LastOrDefault();
                return modal ?? shell?.CurrentPage ?? App?.MainPage;
            }
        }

        /// <summary>
        /// What MainActivity's GetDynamicLinkOnCompleteListerner does with the link the app was
        /// opened with: a password-reset link (mode=resetPassword with an oobCode) sets the reset
        /// flag and code, then asks the app to open the change-password page. Runs on the main
        /// thread.
        /// </summary>
        public static void HandleLink(string link)
        {
            var query = HttpUtility.ParseQueryString(new Uri(link).Query);
            if (query["mode"] == "resetPassword" && query["oobCode"] != null)
            {
                AppMobileSettings.ResetPassword = true;
                AppMobileSettings.ResetPassordCode = query["oobCode"];
                App.GoToChangePassword();
            }
        }

        public static string Describe()
        {
            var page = VisiblePage;
            return page == null ? "nothing" : $"{page.GetType().Name} in {App.MainPage.GetType().Name}";
        }
    }
}
