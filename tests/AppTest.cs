using System;
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Api.Stub;
using Caldeno.Example;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation.Alerts;
using LanbeLia.Helpers;
using LanbeLia.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Caldeno.Tests
{
    /// <summary>
    /// The REST replacement, started once in-process on a free port of 127.0.0.1.
    /// </summary>
    public sealed class ApiFixture : IAsyncLifetime
    {
        WebApplication api;

        public string BaseUrl { get; private set; }

        /// <summary>The server's in-memory state, for tests that need the catalogue without some rows.</summary>
        internal ApiStore Store => api.Services.GetRequiredService<ApiStore>();

        /// <summary>
        /// While true the server answers every request with 503, as a server that is down.
        /// </summary>
        public bool Down { get; set; }

        /// <summary>
        /// Requests to this path are answered only after SlowFor, as over a slow connection.
        /// </summary>
        public string SlowPath { get; set; }

        public TimeSpan SlowFor { get; set; }

        public async Task InitializeAsync()
        {
            api = ApiServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
            api.Use(async (context, next) =>
            {
                if (Down)
                {
                    context.Response.StatusCode = 503;
                    return;
                }
                if (context.Request.Path.Value == SlowPath)
                {
                    await Task.Delay(SlowFor);
                }
                await next();
            });
            await api.StartAsync();
            BaseUrl = api.Urls.First();
        }

        public async Task DisposeAsync() => await api.DisposeAsync();
    }

    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<ApiFixture>
    {
    }

    /// <summary>
    /// Each test starts the app as the example host does, on a phone with empty storage.
    /// </summary>
    [Collection("app")]
    public abstract class AppTest
    {
        protected AppTest(ApiFixture api)
        {
            Api = api;
        }

        protected ApiFixture Api { get; }

        protected const string Password = "Clave1234";

        /// <summary>
        /// Starts the app on a phone with empty storage and no one signed in; signedIn runs before
        /// the start, for a test that starts with a user already signed in.
        /// </summary>
        protected async Task<App> StartAppAsync(Action signedIn = null)
        {
            if (AppHost.MainThread != null)
            {
                await UI(() => PopupNavigation.Instance.PopAllAsync());
            }
            Preferences.Clear();
            SecureStorage.RemoveAll();
            AppHost.Auth.LogOut();
            // The host's address and platform are set before a signed-in user is stored, as
            // SessionManager reads both when it is first used.
            LanbeLia.Helpers.Constants.ApiEndPoint = Api.BaseUrl;
            DeviceStandIn.Platform.Init("Shapes_Experimental");
            signedIn?.Invoke();
            var app = await AppHost.StartAsync(Api.BaseUrl);
            await WaitFor(() => Shell.Current?.CurrentPage != null);
            return app;
        }

        /// <summary>
        /// A member who signed in on an earlier run: the app starts in the member's shell.
        /// </summary>
        protected async Task<string> StartAsMemberAsync()
        {
            var email = await RegisterUserAsync();
            await StartAppAsync(() =>
            {
                var login = AppHost.Auth.SignInAsync(FirebaseSignInMethod.EmailAndPassword, email, Password).Result;
                App.SaveLoginInfo(login);
                AppMobileSettings.IsLogin = true;
            });
            await WaitFor(() => Shell.Current?.CurrentPage is Views.Navigation.HomePage);
            return email;
        }

        /// <summary>
        /// A new e-mail account in the sign-in stand-in; nobody stays signed in.
        /// </summary>
        protected static async Task<string> RegisterUserAsync()
        {
            var email = $"u{Guid.NewGuid():N}@example.com";
            Assert.True((await AppHost.Auth.SignInAsync(FirebaseSignInMethod.Register, email, Password)).SuccessfullLogin);
            AppHost.Auth.LogOut();
            return email;
        }

        protected static Task<T> UI<T>(Func<T> func) => AppHost.MainThread.InvokeAsync(func);

        protected static Task UI(Action action) => AppHost.MainThread.InvokeAsync(action);

        protected static Task UI(Func<Task> func) => AppHost.MainThread.InvokeAsync(func);

        /// <summary>
        /// Waits until the condition, read on the main thread, holds.
        /// </summary>
        protected static async Task WaitFor(Func<bool> condition, int timeoutMilliseconds = 10000)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMilliseconds);
            while (!await UI(condition))
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException("The app never reached the expected state; it shows " + await UI(AppHost.Describe)
                        + string.Concat(AppHost.MainThread.Errors.Select(e => "\n" + e)));
                }
                await Task.Delay(50);
            }
        }

        protected static Page CurrentPage => AppHost.VisiblePage;

        protected static T Popup<T>() where T : PopupPage => PopupNavigation.Instance.PopupStack.OfType<T>().LastOrDefault();

        protected static AlertViewModel Alert() => Popup<AlertPage>()?.BindingContext as AlertViewModel;

        /// <summary>
        /// The first view of that type under root, as the platform walks the visual tree.
        /// </summary>
        protected static T Find<T>(Element root) where T : Element => root.Descendants().OfType<T>().FirstOrDefault();

        /// <summary>
        /// Runs the command of a view's tap, as a tap on the phone does.
        /// </summary>
        protected static void Tap(View view) =>
            view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);

        /// <summary>
        /// Fills in the login page and taps its login button.
        /// </summary>
        protected static Task LogInAsync(string email, string password) => UI(() =>
        {
            var login = (LoginViewModel)Shell.Current.CurrentPage.BindingContext;
            login.Email = email;
            login.Password = password;
            login.OnLoginCommand.Execute(null);
        });
    }
}
