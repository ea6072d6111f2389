using Caldeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RestorePasswordPage : ContentPage
    {
        /// <summary>
        /// Opened from the reset-password link; the code it confirms is kept in AppMobileSettings.
        /// </summary>
        public RestorePasswordPage()
        {
            InitializeComponent();
            BindingContext = new RestorePasswordViewModel();
        }
    }
}
