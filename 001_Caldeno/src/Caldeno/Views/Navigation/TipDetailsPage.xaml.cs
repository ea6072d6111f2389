using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using Caldeno.Models;
using Caldeno.Services;
using Caldeno.VideoList;
using Caldeno.ViewModels;
using LanbeLia.Services;
using Sharpnado.MaterialFrame;
using Shimmer;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipDetailsPage : ContentPage
    {
        public TipDetailsPage(Tip tip, System.Collections.Generic.List<Tip> tips = null)
        {
            InitializeComponent();

            // The tips list may be null when only one tip is shown.
            BindingContext = new TipDetailsViewModel(tip, tips);
            (BindingContext as TipDetailsViewModel).ScrollToTop = Scroll;
        }

        /// <summary>
        /// Assigned to the view model's ScrollToTop delegate in the constructor. Being async void,
        /// any exception would escape to the synchronization context, so the empty catch keeps a
        /// failed scroll from crashing the page.
        /// </summary>
        async void Scroll()
        {
            try
            {

                // Scrolling must run on the UI thread because the view model may invoke
                // ScrollToTop from a background thread.
                await Device.InvokeOnMainThreadAsync(
                async () =>
                {
                    await scroll.ScrollToAsync(banner, ScrollToPosition.Start, true);

                });

            }

            catch { }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            (BindingContext as TipDetailsViewModel)?.OnAppearing();

            // Logs a screen view on every appearance, including returning from another page.
            FacebookManager.Instance.LogEvent("Pantalla-DetalleSecreto");
        }

    }
}
