using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Example;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation.Alerts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Caldeno.Tests
{
    /// <summary>
    /// Tests of a signed-in member whose account has its database record, as the register page
    /// leaves it.
    /// </summary>
    public abstract class MemberTest : AppTest
    {
        protected MemberTest(ApiFixture api) : base(api)
        {
        }

        protected string Email { get; private set; }

        /// <summary>
        /// Starts the app in the member's shell; data then adds the account's favourites, lists or
        /// tips through the app's own service calls before a test opens a section.
        /// </summary>
        protected async Task StartWithAccountAsync(Func<Task> data = null)
        {
            Email = await StartAsMemberAsync();
            Assert.True(await AppHost.Auth.UpdateCurrentUserInformationAsync("Ana", "", "Ana", "López", "Ruiz", Email, "5512345678", "F", "01/02/1990", "", "0", false));
            if (data != null)
            {
                await data();
            }
        }

        protected static async Task<T> GoToAsync<T>(string route) where T : Page
        {
            await UI(() => Shell.Current.GoToAsync(route));
            await WaitFor(() => Shell.Current.CurrentPage is T);
            return await UI(() => (T)Shell.Current.CurrentPage);
        }

        /// <summary>
        /// Waits for the app's alert popup, checks its text and closes it with its button.
        /// </summary>
        protected static async Task CloseAlertAsync(string title, string text)
        {
            await WaitFor(() => Alert() != null);
            Assert.Equal(title, await UI(() => Alert().Title));
            Assert.Equal(text, await UI(() => Alert().Text));
            await UI(() => Alert().OnOkCommand.Execute(null));
            await WaitFor(() => Alert() == null);
        }

        /// <summary>
        /// The platform's own dialog (Page.DisplayAlert): caught as the platform receives it, so a
        /// test can read it and answer it.
        /// </summary>
        protected sealed class NativeAlerts : IDisposable
        {
            readonly List<AlertArguments> shown = new List<AlertArguments>();

            public NativeAlerts()
            {
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => shown.Add(alert));
            }

            public AlertArguments Last => shown.LastOrDefault();

            public void Dispose() => MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
        }

        /// <summary>
        /// The view a collection shows for one item, made from its item template and placed in it
        /// as the platform's collection places it.
        /// </summary>
        protected static View ItemView(ItemsView items, object item)
        {
            var template = items.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, items) : items.ItemTemplate;
            var view = (View)template.CreateContent();
            view.BindingContext = item;
            items.AddLogicalChild(view);
            return view;
        }
    }
}
