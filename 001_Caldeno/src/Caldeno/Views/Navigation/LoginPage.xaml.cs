using Caldeno.Effects;
using Caldeno.Resx;
using Xamarin.Forms;

namespace Caldeno.Views.Navigation
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Layout, bindings and triggers all live in the XAML; no BindingContext is set here.
        /// </summary>
        public LoginPage()
        {
            InitializeComponent();
        }
    }
}
