using LanbeLia.Helpers;
using Caldeno.Models;
using Caldeno.ViewModels;

using LanbeLia.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {        
        public HomePage()
        {
            App.TabSelected = Tabs.Home;

            InitializeComponent();

            BindingContext = new HomeViewModel();
            // Wires the arrow callback so the view model can scroll the list without holding a
            // reference to the view.
            if (BindingContext is HomeViewModel viewModel)
            { 
                viewModel.TapArrow = TapArrow;
            }
        }

        protected override void OnAppearing()
        {
            // Set again on every appearance, not only in the constructor, because the page can be
            // returned to after another tab was active.
            App.TabSelected = Tabs.Home;
            AppMobileSettings.IsSearch = false;

            base.OnAppearing();

            (BindingContext as HomeViewModel)?.OnAppearing();

            FacebookManager.Instance.LogEvent("Pantalla-Home");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            (BindingContext as HomeViewModel)?.OnDisappearing();
        }

        /// <summary>
        /// Called by the view model through its TapArrow delegate to move the tips list; index is
        /// an item position in that list, and the scroll is always animated.
        /// </summary>
        void TapArrow(int index, ScrollToPosition scrollToPosition)
        {
            tips.ScrollTo(index, position: scrollToPosition, animate: true);
        }

        /// <summary>
        /// Keeps the view model's visible range in step with the list after each scroll, so arrow
        /// taps can pick the next index from it.
        /// </summary>
        void Tips_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if (BindingContext is HomeViewModel viewModel)
            {
                viewModel.FirstVisibleItemIndex = e.FirstVisibleItemIndex;
                viewModel.LastVisibleItemIndex = e.LastVisibleItemIndex;
            }
        }
    }
}
