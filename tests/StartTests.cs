/*
 * Checks that a freshly started app shows the login shell as main page, with LoginPage as the
 * Shell's current page and a LoginViewModel as its binding context.
 */
using System.Threading.Tasks;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using Xamarin.Forms;
using Xunit;

namespace Caldeno.Tests
{
    public class StartTests : AppTest
    {
        public StartTests(ApiFixture api) : base(api)
        {
        }

        [Fact]
        public async Task A_new_install_shows_the_login_page_bound_to_its_view_model()
        {
            await StartAppAsync();

            // The shown page is read once and reused, so the binding-context check is made on the
            // same page instance.
            var shown = await UI(() => Shell.Current.CurrentPage);
            Assert.IsType<AppShellLogin>(await UI(() => Application.Current.MainPage));
            Assert.IsType<LoginPage>(shown);
            Assert.IsType<LoginViewModel>(await UI(() => shown.BindingContext));
        }
    }
}
