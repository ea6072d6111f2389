using System;
using Caldeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// "TU INFO" form, opened from the profile tab. The view model opens and closes the birth
        /// date picker through the two actions; from the first opening on, a picked date counts as
        /// an edit.
        /// </summary>
        public ProfilePage()
        {
            InitializeComponent();
            ProfileViewModel viewModel = null;
            viewModel = new ProfileViewModel
            {
                OpenDatePicker = () =>
                {
                    viewModel.FirstTimeOpenDatePicker = false;
                    birthDatePicker.Focus();
                },
                CloseDatePicker = () => birthDatePicker.Unfocus()
            };
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as ProfileViewModel)?.OnAppearing();
        }

        async void ChangePassword_Tapped(object sender, EventArgs e)
        {
            await Shell.Current.Navigation.PushAsync(new ChangePasswordPage());
        }
    }
}
