/*
 * Recovery page that binds a new RecoverPasswordViewModel and logs a screen event through
 * FacebookManager whenever it appears.
 */
using Caldeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RecoverPasswordPage : ContentPage
	{
        public RecoverPasswordPage()
        {
			InitializeComponent ();

            BindingContext = new RecoverPasswordViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on each appearance, not once per construction, so one page instance can log
            // this event several times.
            LanbeLia.Services.FacebookManager.Instance.LogEvent("Pantalla-RecuperarContraseña");
        }
    }
}
