/*
 * Shows a Xamarin.Forms page bound to its own new MisGustosViewModel, and logs a
 * "Pantalla-MisGustos" event through FacebookManager whenever the page appears.
 */
using Caldeno.ViewModels;
using LanbeLia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MisGustosPage : ContentPage
    {
        public MisGustosPage()
        {
            InitializeComponent ();
            BindingContext = new MisGustosViewModel();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs on every appearance, not only the first, so revisits are logged too.
            FacebookManager.Instance.LogEvent("Pantalla-MisGustos");
        }
    }
}
