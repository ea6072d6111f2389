/*
 * Shows a popup alert whose title, message, button text and type are bound through an
 * AlertViewModel. Tapping its image button dismisses the popup and, if requested at construction,
 * also pops the page beneath it.
 */
using Caldeno.Helpers;
using Caldeno.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Alerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPage : PopupPage
    {
        /// <summary>
        /// Fixed at construction and read by the click handler to decide whether to pop a second
        /// page.
        /// </summary>
        private bool _closeCallPage;
        public AlertPage(string title, string message, string ok, AlertManager.AlertType alertType, bool closeCallPage = false)
        {
            this._closeCallPage = closeCallPage;
            InitializeComponent();

            this.BindingContext = new AlertViewModel
            {
                Title = title,
                Text = message,
                AcceptButtonText = ok,
                AlertTypeOption = alertType,
                CloseCallPage = this._closeCallPage,

            };
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            // The popup is closed first, so the following PopAsync removes the underlying page
            // rather than the popup.
            await Shell.Current.Navigation.PopPopupAsync(true);
            if (_closeCallPage)
            {
                await Shell.Current.Navigation.PopAsync(true);
            }
        }
    }
}
