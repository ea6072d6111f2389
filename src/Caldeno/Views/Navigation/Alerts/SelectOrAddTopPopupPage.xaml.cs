/*
 * Shows a popup whose XAML bindings run against a view model built from a recipe id and a list of
 * tops, and closes itself when its image button is clicked.
 */
using Caldeno.Resx;
using Caldeno.ViewModels;
using LanbeLia.Models.Api;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Alerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectOrAddTopPopupPage
    {
        public SelectOrAddTopPopupPage(string recipeid, List<ListTopModel> listTops)
        {
            InitializeComponent();

            BindingContext = new SelectOrAddListTopViewModel(recipeid, listTops);
        }

        private async void ImageButton_Clicked(object sender, System.EventArgs e)
        {
            // Pops the most recently pushed popup from the current Shell navigation.
            await Shell.Current.Navigation.PopPopupAsync();
        }
    }
}
