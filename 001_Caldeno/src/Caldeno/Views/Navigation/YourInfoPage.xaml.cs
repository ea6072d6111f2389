using Caldeno.Models;
using Caldeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanbeLia;
using LanbeLia.Helpers;
using LanbeLia.Services;

namespace Caldeno.Views.Navigation
{
    public partial class YourInfoPage : ContentPage
    {
        public YourInfoPage()
        {
            App.TabSelected = Tabs.Profile;
            InitializeComponent();
            BindingContext = new YourInfoViewModel();
        }
        protected override void OnAppearing()
        {
            AppMobileSettings.IsSearch = false;
            // The tab is set again on every appearance, not only at construction, because one
            // instance can reappear after another tab changed App.TabSelected.
            App.TabSelected = Tabs.Profile;
            base.OnAppearing();
            (this.BindingContext as YourInfoViewModel)?.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Logged on each disappearance, so returning to this page and leaving again records
            // another event.
            FacebookManager.Instance.LogEvent("Pantalla-TuInfo");
            (this.BindingContext as YourInfoViewModel)?.OnDisappearing();
        }
    }
}
