using Caldeno.Models;
using Caldeno.ViewModels;
using LanbeLia.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    public partial class RecipeDetailsPage : ContentPage
    {
        public RecipeDetailsPage(Recipe recipe = null)
        {
            InitializeComponent();
            BindingContext = new RecipeDetailsViewModel(recipe);

            (BindingContext as RecipeDetailsViewModel).ScrollTop = ScrollTop;
            (BindingContext as RecipeDetailsViewModel).StopVideo = StopVideo;
            videoPlayer.FullScreenStatusChanged += VideoPlayer_FullScreenStatusChanged;
        }
        public RecipeDetailsPage(string recipeid)
        {
            InitializeComponent();
            BindingContext = new RecipeDetailsViewModel(recipeid);

            (BindingContext as RecipeDetailsViewModel).ScrollTop = ScrollTop;
            (BindingContext as RecipeDetailsViewModel).StopVideo = StopVideo;
            videoPlayer.FullScreenStatusChanged += VideoPlayer_FullScreenStatusChanged;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as RecipeDetailsViewModel)?.OnAppearing();
            FacebookManager.Instance.LogEvent("Pantalla-DetalleReceta");
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as RecipeDetailsViewModel)?.OnDisappearing();
            // Stops playback on leaving so the video does not keep playing behind the next page.
            videoPlayer?.Stop();
        }

        /// <summary>
        /// Called by the view model; async void, so any exception from the scroll is swallowed here
        /// rather than escaping to the caller.
        /// </summary>
        async void ScrollTop()
        {
            try
            {
                // Marshals to the main thread because the view model may request the scroll from a
                // background thread.
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await scroll.ScrollToAsync(video, ScrollToPosition.Start, true);
                });
            }
            catch
            {
            }
        }

        void StopVideo()
        {
            videoPlayer?.Stop();
        }

        /// <summary>
        /// Hides the navigation bar while the player is full screen and restores it when it leaves
        /// full screen, so value true means full screen.
        /// </summary>
        void VideoPlayer_FullScreenStatusChanged(object sender, bool value)
        {
            NavigationPage.SetHasNavigationBar(this, !value);
        }

        void videoPlayer_Completed(object sender, EventArgs e)
        {
        }
    }
}
