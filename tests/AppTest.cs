using System;
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Api.Stub;
using Caldeno.Example;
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

        public async Task InitializeAsync()
        {
            api = ApiServer.Create(new[] { "--urls", "http://127.0.0.1:0" });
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

        protected async Task<App> StartAppAsync()
        {
            if (AppHost.MainThread != null)
            {
                await UI(() => PopupNavigation.Instance.PopAllAsync());
            }
            Preferences.Clear();
            SecureStorage.RemoveAll();
            var app = await AppHost.StartAsync(Api.BaseUrl);
            await WaitFor(() => Shell.Current?.CurrentPage != null);
            return app;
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
                    throw new TimeoutException("The app never reached the expected state; it shows " + await UI(AppHost.Describe));
                }
                await Task.Delay(50);
            }
        }

        protected static Page CurrentPage => AppHost.VisiblePage;

        protected static T Popup<T>() where T : PopupPage => PopupNavigation.Instance.PopupStack.OfType<T>().LastOrDefault();
    }
}
