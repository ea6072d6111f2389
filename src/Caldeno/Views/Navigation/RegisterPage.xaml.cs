using Caldeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegisterPage : ContentPage
    {
        public RegisterPage()
        {
            InitializeComponent();
            // The view model opens the birth date picker through this action.
            BindingContext = new RegisterViewModel
            {
                OpenDatePopup = () => birthDatePicker.Focus()
            };
        }
    }
}
