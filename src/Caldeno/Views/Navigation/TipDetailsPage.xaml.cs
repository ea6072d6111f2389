/*
 * Shows the details of one tip along with a list of tips and a list of recipes, all driven by a
 * TipDetailsViewModel built from that tip and an optional tip list. The page hands the view model
 * its Scroll method so the view model can bring the scroll view back to the banner. It also
 * forwards OnAppearing to the view model. Taps on items in either list reach commands on the
 * page's view model, with the tapped item as the parameter.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using Caldeno.Models;
using Caldeno.Services;
using Caldeno.ViewModels;
using LanbeLia.Services;
using Sharpnado.MaterialFrame;
using Shimmer;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using Caldeno.Views.Navigation.Templates;

namespace Caldeno.Views.Navigation
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipDetailsPage : ContentPage
    {
        public TipDetailsPage(Tip tip, System.Collections.Generic.List<Tip> tips = null)
        {
            InitializeComponent();

            // The tips argument may be null and is passed to the view model as is.
            BindingContext = new TipDetailsViewModel(tip, tips);
            (BindingContext as TipDetailsViewModel).ScrollToTop = Scroll;
            tipsList.ItemTemplate = CreateTipItemTemplate();
            BindableLayout.SetItemTemplate(recipesList, CreateRecipeItemTemplate());
        }

        /// <summary>
        /// Scrolling is dispatched to the main thread, and any exception from the dispatch or the
        /// scroll is caught and dropped, so the caller never sees it.
        /// </summary>
        async void Scroll()
        {
            try
            {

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

            // Logs an event each time the page appears, not only on first display.
            FacebookManager.Instance.LogEvent("Pantalla-DetalleSecreto");
        }

        private static DataTemplate CreateTipItemTemplate()
        {
            return new DataTemplate(() =>
            {
                //Tips

                Tips2Templates template = new Tips2Templates();

                TapGestureRecognizer tap = new TapGestureRecognizer();

                // FindAncestor to Page resolves to the hosting page, so the command comes from the
                // page's view model rather than from the item's own binding context.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    path: "BindingContext.OnTipTapCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));

                // The path "." passes the item's own binding context, the tapped list entry, as
                // the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                template.GestureRecognizers.Add(tap);

                return template;
            });
        }

        private static DataTemplate CreateRecipeItemTemplate()
        {
            return new DataTemplate(() =>
            {
                RecipeTemplate template = new RecipeTemplate();

                TapGestureRecognizer tap = new TapGestureRecognizer();

                // Same routing as for tips, but to the recipe tap command.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    path: "BindingContext.OnRecipeTapCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));

                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                template.GestureRecognizers.Add(tap);

                return template;
            });
        }
    }
}
