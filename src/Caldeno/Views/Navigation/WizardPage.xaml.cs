/*
 * A Xamarin.Forms page bound to its own WizardViewModel that, each time it appears, marks the
 * Suggest tab as selected app-wide and logs a screen-view event.
 */
using Caldeno.Models;
using Caldeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WizardPage : ContentPage
    {
        public WizardPage()
        {
            InitializeComponent();
            // Each page instance creates a fresh view model.
            BindingContext = new WizardViewModel();
        }

        protected override void OnAppearing()
        {
            App.TabSelected = Tabs.Suggest;
            base.OnAppearing();
            LanbeLia.Services.FacebookManager.Instance.LogEvent("Pantalla-TeSugiero");
        }
    }
}
