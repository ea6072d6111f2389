/*
 * Sets up the home screen: a HomeViewModel becomes the binding context and gets a callback for
 * scrolling the tips list. The banner carousel, three recipe lists, brand list and tips list then
 * get item templates built in code. Each template sends taps to a command on the enclosing page's
 * binding context, passing the tapped item. Appearing and disappearing call the base first, then
 * the view model's own hooks. As the tips list scrolls, it reports its visible index range back to
 * the view model.
 */
using LanbeLia.Helpers;
using Caldeno.Models;
using Caldeno.ViewModels;
using LanbeLia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Caldeno.Views.Navigation.Templates;
using Xamarin.Forms.Internals;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {        
        public HomePage()
        {
            App.TabSelected = Tabs.Home;

            // Must run before the template assignments below, because it creates the named lists
            // they set.
            InitializeComponent();

            BindingContext = new HomeViewModel();
            // The check matches the instance just assigned. It hands the view model a delegate, so
            // the view model can scroll the tips list without holding a reference to this page.
            if (BindingContext is HomeViewModel viewModel)
            { 
                viewModel.TapArrow = TapArrow;
            }

            // Each template object's LoadDataTemplate method becomes the loader, and root is set
            // to this page.
            bannerCarousel.ItemTemplate = LoadedTemplate(new BannerItemTemplate { root = this }.LoadDataTemplate);
            paraTiList.ItemTemplate = LoadedTemplate(new FirstRecipeItemTemplate { root = this }.LoadDataTemplate);
            novedadesList.ItemTemplate = LoadedTemplate(new SecondRecipeItemTemplate { root = this }.LoadDataTemplate);
            tendenciasList.ItemTemplate = LoadedTemplate(new ThirdRecipeItemTemplate { root = this }.LoadDataTemplate);
            brandsList.ItemTemplate = LoadedTemplate(new BrandItemTemplate { root = this }.LoadDataTemplate);
            // Tips use a lambda-based DataTemplate instead of the LoadedTemplate helper.
            tips.ItemTemplate = CreateTipItemTemplate();
        }

        /// <summary>
        /// A template whose items are built by one of the loaders below.
        /// </summary>
        static DataTemplate LoadedTemplate(System.Func<object> load)
        {
            // Setting LoadTemplate through the interface makes the framework call the loader for
            // each item's content, so every item gets its own fresh view tree.
            var template = new DataTemplate();
            ((IDataTemplate)template).LoadTemplate = load;
            return template;
        }

        protected override void OnAppearing()
        {
            // Resetting the tab here means it is restored whenever the page reappears, not only
            // when it is constructed.
            App.TabSelected = Tabs.Home;
            // Leaves search mode each time the home page shows.
            AppMobileSettings.IsSearch = false;

            base.OnAppearing();

            (BindingContext as HomeViewModel)?.OnAppearing();

            // Logs a screen-view event with this fixed name on every appearance.
            FacebookManager.Instance.LogEvent("Pantalla-Home");
        }

        protected override void OnDisappearing()
        {
            // Base runs first; the view model is notified afterwards.
            base.OnDisappearing();

            (BindingContext as HomeViewModel)?.OnDisappearing();
        }

        /// <summary>
        /// Matches the delegate given to the view model. It scrolls the tips list with animation to
        /// the item at index, aligned by scrollToPosition.
        /// </summary>
        void TapArrow(int index, ScrollToPosition scrollToPosition)
        {
            tips.ScrollTo(index, position: scrollToPosition, animate: true);
        }

        /// <summary>
        /// On each scroll, copies the visible index range into the view model; with items 2 through
        /// 4 visible it stores 2 and 4. Nothing happens if the binding context is not a
        /// HomeViewModel.
        /// </summary>
        void Tips_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            if (BindingContext is HomeViewModel viewModel)
            {
                viewModel.FirstVisibleItemIndex = e.FirstVisibleItemIndex;
                viewModel.LastVisibleItemIndex = e.LastVisibleItemIndex;
            }
        }

        
        private sealed class BannerItemTemplate {
            internal object[] parentValues;
            internal HomePage root;
            public BannerItemTemplate() {
            }
            internal object LoadDataTemplate() {
                // The image and the spinner share the grid's single cell, so the spinner is drawn
                // on top of the full-bleed image.
                Grid grid = new Grid();
                CachedImage bannerImage = new CachedImage();
                NameScope nameScope = new NameScope();
                // The name scope on the grid lets the image be looked up as "bannerImage" within
                // this item alone.
                NameScope.SetNameScope(grid, nameScope);
                ((INameScope)nameScope).RegisterName("bannerImage", bannerImage);
                if ((bannerImage.StyleId == null)) {
                    bannerImage.StyleId = "bannerImage";
                }
                bannerImage.BackgroundColor = Color.Black;
                bannerImage.SetBinding(CachedImage.SourceProperty, "Image");
                bannerImage.Aspect = Aspect.AspectFill;
                bannerImage.HorizontalOptions = LayoutOptions.Fill;
                bannerImage.VerticalOptions = LayoutOptions.Fill;
                grid.Children.Add(bannerImage);
                ActivityIndicator activityIndicator = new ActivityIndicator();
                // The spinner is bound to the image rather than the item, so "IsLoading" reads the
                // image's own loading state and the spinner shows only while the picture loads.
                activityIndicator.BindingContext = bannerImage;
                activityIndicator.IsRunning = true;
                activityIndicator.Color = Color.White;
                activityIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
                activityIndicator.HorizontalOptions = LayoutOptions.CenterAndExpand;
                activityIndicator.VerticalOptions = LayoutOptions.CenterAndExpand;
                grid.Children.Add(activityIndicator);
                return grid;
            }
        }
        private sealed class FirstRecipeItemTemplate {
            internal object[] parentValues;
            internal HomePage root;
            public FirstRecipeItemTemplate() {
            }
            /// <summary>
            /// Builds one recipe item view with a tap gesture.
            /// </summary>
            internal object LoadDataTemplate() {
                RecipeTemplate recipeTemplate = new RecipeTemplate();
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // FindAncestor of type Page resolves to the hosting page, so the path reaches the
                // view model's OnRecipeTapCommand instead of the recipe item's own context.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnRecipeTapCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
                // "." passes the tapped recipe item itself as the command parameter.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                recipeTemplate.GestureRecognizers.Add(tapGestureRecognizer);
                return recipeTemplate;
            }
        }
        /// <summary>
        /// Same construction as FirstRecipeItemTemplate, used for the second recipe list.
        /// </summary>
        private sealed class SecondRecipeItemTemplate {
            internal object[] parentValues;
            internal HomePage root;
            public SecondRecipeItemTemplate() {
            }
            internal object LoadDataTemplate() {
                RecipeTemplate recipeTemplate = new RecipeTemplate();
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnRecipeTapCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                recipeTemplate.GestureRecognizers.Add(tapGestureRecognizer);
                return recipeTemplate;
            }
        }
        /// <summary>
        /// Same construction again, used for the third recipe list.
        /// </summary>
        private sealed class ThirdRecipeItemTemplate {
            internal object[] parentValues;
            internal HomePage root;
            public ThirdRecipeItemTemplate() {
            }
            internal object LoadDataTemplate() {
                RecipeTemplate recipeTemplate = new RecipeTemplate();
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnRecipeTapCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                recipeTemplate.GestureRecognizers.Add(tapGestureRecognizer);
                return recipeTemplate;
            }
        }
        private sealed class BrandItemTemplate {
            internal object[] parentValues;
            internal HomePage root;
            public BrandItemTemplate() {
            }
            /// <summary>
            /// Builds a 50 by 50 brand cell holding a round logo.
            /// </summary>
            internal object LoadDataTemplate() {
                Grid grid = new Grid();
                // The margin comes from each item's Margin value. The padding adds 1 unit above
                // and 3 below inside the requested size.
                grid.SetBinding(View.MarginProperty, "Margin");
                grid.Padding = new Thickness(0d, 1d, 0d, 3d);
                grid.RowSpacing = 0d;
                grid.ColumnSpacing = 0d;
                grid.HeightRequest = 50d;
                grid.WidthRequest = 50d;
                CachedImage brandImage = new CachedImage();
                brandImage.SetBinding(CachedImage.SourceProperty, "Image");
                brandImage.Aspect = Aspect.AspectFit;
                // The same placeholder image is shown while the logo loads and if it fails.
                brandImage.SetValue(CachedImage.LoadingPlaceholderProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("icon_dorvafen"));
                brandImage.SetValue(CachedImage.ErrorPlaceholderProperty, new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("icon_dorvafen"));
                brandImage.HorizontalOptions = LayoutOptions.CenterAndExpand;
                brandImage.VerticalOptions = LayoutOptions.CenterAndExpand;
                // The circle transformation crops the aspect-fitted logo to a round shape.
                brandImage.Transformations.Add(new CircleTransformation());
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                // Brand taps go to the page view model's OnBrandTapCommand with the brand item as
                // parameter.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnBrandTapCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                brandImage.GestureRecognizers.Add(tapGestureRecognizer);
                grid.Children.Add(brandImage);
                return grid;
            }
        }

        private DataTemplate CreateTipItemTemplate()
        {
            // The lambda runs once per tip item, so each tip gets its own TipTemplate and tap
            // gesture.
            return new DataTemplate(() =>
            {
                var tipView = new TipTemplate();

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(
                    TapGestureRecognizer.CommandProperty,
                    new Binding(
                        "BindingContext.OnTipTapCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
                // An explicit Binding(".") passes the tip item itself, which is the same effect as
                // the string path used in the other templates.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                tipView.GestureRecognizers.Add(tapGesture);
                return tipView;
            });
        }
    }
}
