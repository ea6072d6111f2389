/*
 * Shows a popup for one tip, binds it to a view model built from that tip id, and closes it when
 * its image button is clicked.
 */
using Caldeno.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace Caldeno.Views.Navigation.Alerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddToTipsPopupPage
    {
        bool _closeCallPage = false;
        public AddToTipsPopupPage(string tipid)
        {
            InitializeComponent();
            // Each popup gets its own view model for the tip id it was opened with.
            BindingContext = new AddToTipsPopupViewModel(tipid);
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
            // Pops the topmost popup on the current Shell's navigation stack.
            await Shell.Current.Navigation.PopPopupAsync();
        }
    }
}
