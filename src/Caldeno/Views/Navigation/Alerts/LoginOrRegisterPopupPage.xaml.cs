/*
 * Shows a message in a popup bound to its own Text property, with a close button and a register
 * button; register dismisses the popup, calls App.LogOut, waits a second, then pushes RegisterPage
 * on the Shell stack.
 */
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Alerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginOrRegisterPopupPage
    {
        string _text = "";
        public LoginOrRegisterPopupPage(string message)
        {
            InitializeComponent();
            // The page is its own binding source, so XAML bindings read Text from it.
            BindingContext = this;
            
            Text = message;
        }
        public string Text
        {
            get => _text;
            set
            {
                // Change notification fires only when the value differs.
                if (_text != value)
                {
                    _text = value;
                    OnPropertyChanged();
                }
            }
        }

        async void ImageButton_Clicked(object sender, EventArgs e)
        {
           await Shell.Current.Navigation.PopPopupAsync();
        }

        async void ImageRegisterButton_Clicked(object sender, EventArgs e)
        {
            // The popup is removed before logging out and navigating.
            await Shell.Current.Navigation.PopPopupAsync();
            App.LogOut();
            await Task.Delay(TimeSpan.FromSeconds(1));
            await Shell.Current.Navigation.PushAsync(new RegisterPage());
        }
    }
}
