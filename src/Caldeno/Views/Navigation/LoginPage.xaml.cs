/*
 * Login page that creates its own view model and forwards each appearing and disappearing event to
 * it.
 */
using Caldeno.Effects;
using Caldeno.Resx;
using Caldeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Layout, bindings and triggers all live in the XAML; they resolve against LoginViewModel.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
            // The casts in OnAppearing and OnDisappearing rely on this staying a LoginViewModel;
            // any other binding context throws InvalidCastException there.
            BindingContext = new LoginViewModel();
        }

        protected override void OnAppearing()
        {
            // The base handler runs before the view model's, both on appearing and on
            // disappearing.
            base.OnAppearing();
            ((LoginViewModel)BindingContext).OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ((LoginViewModel)BindingContext).OnDisappearing();
        }
    }
}
