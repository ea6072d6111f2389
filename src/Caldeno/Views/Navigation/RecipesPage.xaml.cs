/*
 * Builds the recipes tab in code and connects it to a RecipesViewModel. The page is a nav bar, a
 * pull-to-refresh two-column recipe grid and a tab bar. The grid's header holds a banner, a
 * horizontal category strip and loading/empty status views. Its footer holds a load-more button
 * and a tips carousel. Visibility and opacity follow triggers on view-model values. The
 * constructor gives the view model two delegates for scrolling the strip, and the strip's Scrolled
 * handler reports the visible index range back.
 */
using System;
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Caldeno.Resx;
using Caldeno.Views.Navigation.Templates;
using Sharpnado.Shades;
using Caldeno.Models;
using Caldeno.ViewModels;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanbeLia.Helpers;

namespace Caldeno.Views.Navigation
{
	public partial class RecipesPage : ContentPage
	{
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.ContentPage recipesPage;
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::FFImageLoading.Forms.CachedImage bannerRecipes;
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private global::Xamarin.Forms.CollectionView cats;

		public RecipesPage ()
		{
			// The selected tab is set here and again in OnAppearing, so it is marked both on
			// creation and on every return to the page.
			App.TabSelected = Models.Tabs.Recipes;
			InitializeComponent ();

			// Assigned after InitializeComponent, so the bindings built there resolve against this
			// view model, and the cats field the delegates use already exists.
			BindingContext = new RecipesViewModel ();

			if (BindingContext is RecipesViewModel viewModel)
			{
				// These delegates let the view model scroll the category strip without holding the
				// view.
				viewModel.TapArrow = TapArrow;
				viewModel.ScrollToCatgegory = ScrollToCategory;
			}
		}

		protected override void OnAppearing ()
		{
			AppMobileSettings.IsSearch = false;
			App.TabSelected = Models.Tabs.Recipes;
			base.OnAppearing ();
			(BindingContext as RecipesViewModel)?.OnAppearing ();
			FacebookManager.Instance.LogEvent ("Pantalla-Recetas");
		}

		void TapArrow(int index, ScrollToPosition scrollToPosition)
		{
			// A group index of -1 treats the index as a position in an ungrouped list, and the
			// scroll is animated.
			cats.ScrollTo (index, -1, scrollToPosition, true);
		}

		void ScrollToCategory(Category  category, ScrollToPosition scrollToPosition, bool animate)
		{
			try
			{
				// Scrolls to the item itself. Any exception is only written to the console, so the
				// strip stays where it was.
				cats.ScrollTo(category, null, scrollToPosition, animate);
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex.StackTrace);
			}
		}

		void cats_Scrolled(System.Object sender, Xamarin.Forms.ItemsViewScrolledEventArgs e)
		{
			if (BindingContext is RecipesViewModel viewModel)
			{
				// The view model keeps the strip's visible range on each scroll event, for example
				// first 0 and last 3.
				viewModel.FirstVisibleItemIndex = e.FirstVisibleItemIndex;
				viewModel.LastVisibleItemIndex = e.LastVisibleItemIndex;
			}
		}

		/// <summary>
		/// Status triggers compare bound values as strings. For example, RecipesLisStatus "Loading"
		/// shows the spinner, and "HasItems" hides the status stack and shows the load-more button.
		/// That button dims to 0.3 opacity when RemainingItemsThreshold is -1. The clear-filter
		/// button hides when SelectedCatText is null or whitespace. The page, banner and strip are
		/// registered by name at the end.
		/// </summary>
		private void InitializeComponent() {
			recipesPage = this;
			BackgroundColor = Color.Black;
			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
			Shell.SetFlyoutBehavior(this, FlyoutBehavior.Flyout);
			Shell.SetForegroundColor(this, Color.White);
			Shell.SetBackgroundColor(this, Color.Black);
			Shell.SetNavBarIsVisible(this, false);

			var rootGrid = new Grid {
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				RowSpacing = 0,
				ColumnSpacing = 0,
				BackgroundColor = Color.Black,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var navigationBar = new NavigationBarView();
			Grid.SetRow(navigationBar, 0);
			rootGrid.Children.Add(navigationBar);

			var contentGrid = new Grid {
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			Grid.SetRow(contentGrid, 1);

			var refreshView = new RefreshView {
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = Color.Transparent,
				RefreshColor = Color.White
			};
			refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing");
			refreshView.SetBinding(RefreshView.CommandProperty, "RefreshCommand");
			switch (Device.RuntimePlatform) {
				case Device.iOS:
					refreshView.BackgroundColor = Color.Transparent;
					refreshView.RefreshColor = Color.White;
					break;
				case Device.Android:
					refreshView.BackgroundColor = Color.White;
					refreshView.RefreshColor = Color.Black;
					break;
			}

			var recipesList = new CollectionView {
				Margin = new Thickness(0),
				BackgroundColor = Color.Transparent,
				VerticalScrollBarVisibility = ScrollBarVisibility.Never,
				ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems
			};
			recipesList.SetBinding(ItemsView.ItemsSourceProperty, "Recipes");

			// Header
			var headerGrid = new Grid {
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				RowSpacing = 0,
				ColumnSpacing = 0,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			for (int row = 0; row < 4; row++) {
				headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}

			bannerRecipes = new CachedImage {
				Margin = new Thickness(0),
				Aspect = Aspect.AspectFit,
				BackgroundColor = Color.Transparent,
				LoadingPlaceholder = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("loading_placeholder_black"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(bannerRecipes, 0);
			bannerRecipes.SetBinding(CachedImage.SourceProperty, "RecipesBanner");
			bannerRecipes.SetBinding(VisualElement.WidthRequestProperty, "WidthHeaderImage");
			bannerRecipes.SetBinding(VisualElement.HeightRequestProperty, "HeightHeaderImage");
			headerGrid.Children.Add(bannerRecipes);

			var bannerLoading = new ActivityIndicator {
				Color = Color.White,
				BackgroundColor = Color.Transparent,
				BindingContext = bannerRecipes,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetRow(bannerLoading, 0);
			bannerLoading.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
			headerGrid.Children.Add(bannerLoading);

			var filterStack = new StackLayout {
				Margin = new Thickness(0),
				IsClippedToBounds = false,
				Orientation = StackOrientation.Vertical,
				BackgroundColor = Color.White
			};
			Grid.SetRow(filterStack, 1);

			var categoriesShadow = new Shadows {
				CornerRadius = 0,
				Shades = new[] {
					new Shade {
						Offset = new Point(0, 3),
						BlurRadius = 6,
						Opacity = 0.7,
						Color = Color.Gray
					}
				}
			};

			var categoriesBar = new StackLayout {
				HeightRequest = (double)Application.Current.Resources["CategoriesBarHeight"],
				Orientation = StackOrientation.Vertical,
				BackgroundColor = Color.White
			};

			var searchByLabel = new Label {
				Margin = new Thickness(0, 5, 0, 9),
				Text = "BUSCAR POR",
				TextColor = Color.Black,
				FontSize = 18,
				FontFamily = (string)Application.Current.Resources["NexaRustSansBlack03FontFamily"],
				HorizontalOptions = LayoutOptions.Center
			};
			categoriesBar.Children.Add(searchByLabel);

			var categoriesGrid = new Grid {
				Padding = new Thickness(6, 0, 6, 10),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			categoriesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			categoriesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			categoriesGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var leftArrow = new SvgCachedImage {
				Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("recipe_cat_arrow_left.svg"),
				Aspect = Aspect.AspectFit,
				WidthRequest = 13,
				HeightRequest = 13,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			Grid.SetColumn(leftArrow, 0);
			var leftArrowTrigger = new DataTrigger(typeof(CachedImage)) {
				Binding = new Binding("LeftArrowEnabled"),
				Value = "False"
			};
			leftArrowTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.3 });
			leftArrow.Triggers.Add(leftArrowTrigger);
			var leftArrowTap = new TapGestureRecognizer { CommandParameter = "left" };
			leftArrowTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnTapArrowCommand");
			leftArrow.GestureRecognizers.Add(leftArrowTap);
			categoriesGrid.Children.Add(leftArrow);

			var rightArrow = new SvgCachedImage {
				Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("recipe_cat_arrow_right.svg"),
				Aspect = Aspect.AspectFit,
				WidthRequest = 13,
				HeightRequest = 13,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			Grid.SetColumn(rightArrow, 2);
			var rightArrowTrigger = new DataTrigger(typeof(CachedImage)) {
				Binding = new Binding("RightArrowEnabled"),
				Value = "False"
			};
			rightArrowTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.3 });
			rightArrow.Triggers.Add(rightArrowTrigger);
			var rightArrowTap = new TapGestureRecognizer { CommandParameter = "right" };
			rightArrowTap.SetBinding(TapGestureRecognizer.CommandProperty, "OnTapArrowCommand");
			rightArrow.GestureRecognizers.Add(rightArrowTap);
			categoriesGrid.Children.Add(rightArrow);

			var categoriesLoading = new ActivityIndicator {
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				IsRunning = true,
				IsVisible = false,
				Color = Color.Black
			};
			Grid.SetColumn(categoriesLoading, 1);
			var categoriesLoadingTrigger = new DataTrigger(typeof(ActivityIndicator)) {
				Binding = new Binding("CatsLisStatus"),
				Value = "Loading"
			};
			categoriesLoadingTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			categoriesLoading.Triggers.Add(categoriesLoadingTrigger);
			categoriesGrid.Children.Add(categoriesLoading);

			var categoriesEmpty = new StackLayout {
				Padding = new Thickness(20, 0, 0, 0),
				IsVisible = false,
				VerticalOptions = LayoutOptions.CenterAndExpand,
				BackgroundColor = Color.Transparent
			};
			Grid.SetColumn(categoriesEmpty, 1);
			var categoriesEmptyTrigger = new DataTrigger(typeof(StackLayout)) {
				Binding = new Binding("CatsLisStatus"),
				Value = "Empty"
			};
			categoriesEmptyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			categoriesEmpty.Triggers.Add(categoriesEmptyTrigger);
			categoriesEmpty.Children.Add(new Label {
				Text = "No hay categorias por mostrar",
				TextColor = Color.White
			});
			categoriesGrid.Children.Add(categoriesEmpty);

			cats = new CollectionView {
				Margin = new Thickness(0),
				ItemsLayout = LinearItemsLayout.Horizontal,
				ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
				HeightRequest = 30,
				HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetColumn(cats, 1);
			cats.Scrolled += cats_Scrolled;
			cats.SetBinding(ItemsView.ItemsSourceProperty, "Categories");
			var categoryLoader = new CategoryItemTemplate { root = this };
			var categoryTemplate = new DataTemplate(categoryLoader.LoadDataTemplate);
			categoryLoader.parentValues = new object[] {
				categoryTemplate, cats, categoriesGrid, categoriesBar, categoriesShadow, filterStack,
				headerGrid, recipesList, refreshView, contentGrid, rootGrid, this
			};
			cats.ItemTemplate = categoryTemplate;
			categoriesGrid.Children.Add(cats);

			categoriesBar.Children.Add(categoriesGrid);
			categoriesShadow.Content = categoriesBar;
			filterStack.Children.Add(categoriesShadow);

			var selectedCategoryGrid = new Grid {
				Margin = new Thickness(13, 6, 13, 9),
				ColumnSpacing = 20,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			selectedCategoryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			selectedCategoryGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			var selectedCategoryLabel = new Label {
				Margin = new Thickness(0),
				TextColor = Color.FromRgb(2, 175, 85),
				LineBreakMode = LineBreakMode.TailTruncation,
				MaxLines = 1,
				FontSize = 15,
				FontFamily = (string)Application.Current.Resources["BarlowSemiboldFontFamily"]
			};
			Grid.SetColumn(selectedCategoryLabel, 0);
			selectedCategoryLabel.SetBinding(Label.TextProperty, "SelectedCatText");
			selectedCategoryGrid.Children.Add(selectedCategoryLabel);

			var clearFilterButton = new Button {
				IsVisible = true,
				Text = "X",
				TextColor = Color.FromRgb(195, 14, 46),
				FontSize = 18,
				FontAttributes = FontAttributes.Bold,
				HeightRequest = 20,
				Margin = new Thickness(0),
				Padding = new Thickness(20, 0),
				CornerRadius = 0,
				BackgroundColor = Color.Transparent,
				BorderColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.StartAndExpand
			};
			Grid.SetColumn(clearFilterButton, 1);
			clearFilterButton.SetBinding(Button.CommandProperty, "OnClearFilterCommand");
			var clearFilterTrigger = new DataTrigger(typeof(Button)) {
				Binding = new Binding("SelectedCatText", converter: (IValueConverter)Application.Current.Resources["IsStringNullOrWhiteSpace"]),
				Value = "True"
			};
			clearFilterTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
			clearFilterButton.Triggers.Add(clearFilterTrigger);
			selectedCategoryGrid.Children.Add(clearFilterButton);
			filterStack.Children.Add(selectedCategoryGrid);

			filterStack.Children.Add(new Label {
				Margin = new Thickness(13, 0, 13, 10),
				Text = "Recetas, tips, entretenimiento y mucho sabor, ¡todo en un solo lugar!",
				TextColor = Color.Black,
				FontSize = 15,
				FontFamily = (string)Application.Current.Resources["BarlowRegularFontFamily"],
				HorizontalOptions = LayoutOptions.StartAndExpand
			});
			headerGrid.Children.Add(filterStack);

			var recipesStatusStack = new StackLayout {
				IsVisible = true,
				HeightRequest = 100,
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				BackgroundColor = Color.Black
			};
			Grid.SetRow(recipesStatusStack, 2);
			var recipesStatusTrigger = new DataTrigger(typeof(StackLayout)) {
				Binding = new Binding("RecipesLisStatus"),
				Value = "HasItems"
			};
			recipesStatusTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
			recipesStatusStack.Triggers.Add(recipesStatusTrigger);

			var recipesLoading = new ActivityIndicator {
				IsRunning = true,
				IsVisible = false,
				Margin = new Thickness(0, 30, 0, 0),
				Color = Color.White,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.StartAndExpand
			};
			var recipesLoadingTrigger = new DataTrigger(typeof(ActivityIndicator)) {
				Binding = new Binding("RecipesLisStatus"),
				Value = "Loading"
			};
			recipesLoadingTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			recipesLoading.Triggers.Add(recipesLoadingTrigger);
			recipesStatusStack.Children.Add(recipesLoading);

			var recipesEmpty = new StackLayout {
				Padding = new Thickness(10, 0, 0, 0),
				BackgroundColor = Color.Black,
				IsVisible = false,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			Grid.SetRow(recipesEmpty, 0);
			var recipesEmptyTrigger = new DataTrigger(typeof(StackLayout)) {
				Binding = new Binding("RecipesLisStatus"),
				Value = "Empty"
			};
			recipesEmptyTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			recipesEmpty.Triggers.Add(recipesEmptyTrigger);
			recipesEmpty.Children.Add(new Label {
				Text = "No hay recetas que mostrar",
				TextColor = Color.White,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			});
			recipesStatusStack.Children.Add(recipesEmpty);
			headerGrid.Children.Add(recipesStatusStack);

			recipesList.Header = headerGrid;
			recipesList.ItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical) {
				Span = 2,
				HorizontalItemSpacing = 0,
				VerticalItemSpacing = 0
			};
			var recipeLoader = new RecipeItemTemplate { root = this };
			var recipeTemplate = new DataTemplate(recipeLoader.LoadDataTemplate);
			recipeLoader.parentValues = new object[] {
				recipeTemplate, recipesList, refreshView, contentGrid, rootGrid, this
			};
			recipesList.ItemTemplate = recipeTemplate;

			// Footer
			var footerGrid = new Grid {
				Margin = new Thickness(0),
				Padding = new Thickness(0),
				RowSpacing = 0,
				ColumnSpacing = 0,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			for (int row = 0; row < 8; row++) {
				footerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			}

			var loadingMoreStack = new StackLayout {
				Margin = new Thickness(0, 28, 0, 0)
			};
			Grid.SetRow(loadingMoreStack, 1);
			var loadingMore = new ActivityIndicator {
				Margin = new Thickness(0, 10),
				IsRunning = true,
				IsVisible = false,
				Color = Color.White,
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.CenterAndExpand
			};
			var loadingMoreTrigger = new MultiTrigger(typeof(ActivityIndicator));
			loadingMoreTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("RecipesLisStatus"), Value = "HasItems" });
			loadingMoreTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("ShowLoadingMore"), Value = "True" });
			loadingMoreTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			loadingMore.Triggers.Add(loadingMoreTrigger);
			loadingMoreStack.Children.Add(loadingMore);
			footerGrid.Children.Add(loadingMoreStack);

			var loadMoreButton = new Button {
				Margin = new Thickness(90, 20, 90, 0),
				Padding = new Thickness(0),
				Text = "CARGAR MÁS",
				TextColor = Color.White,
				CornerRadius = 3,
				BackgroundColor = Color.FromRgb(26, 174, 89),
				FontSize = 15,
				HeightRequest = 40,
				Opacity = 1,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				IsVisible = false,
				FontFamily = (string)Application.Current.Resources["BarlowSemiboldFontFamily"]
			};
			Grid.SetRow(loadMoreButton, 2);
			loadMoreButton.SetBinding(Button.CommandProperty, "LoadMoreCommand");
			var loadMoreVisibleTrigger = new DataTrigger(typeof(Button)) {
				Binding = new Binding("RecipesLisStatus"),
				Value = "HasItems"
			};
			loadMoreVisibleTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
			loadMoreButton.Triggers.Add(loadMoreVisibleTrigger);
			var loadMoreDisabledTrigger = new DataTrigger(typeof(Button)) {
				Binding = new Binding("RemainingItemsThreshold"),
				Value = "-1"
			};
			loadMoreDisabledTrigger.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 0.3 });
			loadMoreButton.Triggers.Add(loadMoreDisabledTrigger);
			footerGrid.Children.Add(loadMoreButton);

			var separator = new BoxView {
				Margin = new Thickness(25, 20, 25, 20),
				HeightRequest = 1,
				BackgroundColor = Color.White
			};
			Grid.SetRow(separator, 3);
			footerGrid.Children.Add(separator);

			var tipsTitle = new Label {
				Margin = new Thickness(8, 0, 0, 0),
				Text = AppResources.TipsTitle,
				TextColor = Color.White,
				FontSize = 20,
				FontFamily = (string)Application.Current.Resources["NexaRustSansBlack03FontFamily"]
			};
			Grid.SetRow(tipsTitle, 4);
			footerGrid.Children.Add(tipsTitle);

			var tipsDescription = new Label {
				Margin = new Thickness(10, 15, 10, 40),
				Text = AppResources.TipsDescription,
				TextColor = Color.White,
				FontSize = 14,
				FontFamily = (string)Application.Current.Resources["BarlowRegularFontFamily"]
			};
			Grid.SetRow(tipsDescription, 5);
			footerGrid.Children.Add(tipsDescription);

			var tipsCarousel = new CarouselView {
				Margin = new Thickness(0),
				HeightRequest = 284,
				EmptyView = "No hay consejos que mostrar",
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(tipsCarousel, 6);
			tipsCarousel.SetBinding(ItemsView.ItemsSourceProperty, "Tips");
			tipsCarousel.SetBinding(CarouselView.PositionProperty, "PositionTips", BindingMode.TwoWay);
			var tipLoader = new TipItemTemplate { root = this };
			var tipTemplate = new DataTemplate(tipLoader.LoadDataTemplate);
			tipLoader.parentValues = new object[] {
				tipTemplate, tipsCarousel, footerGrid, recipesList, refreshView, contentGrid, rootGrid, this
			};
			tipsCarousel.ItemTemplate = tipTemplate;
			footerGrid.Children.Add(tipsCarousel);

			var tipsIndicator = new IndicatorView {
				Margin = new Thickness(0, 22),
				BackgroundColor = Color.Transparent,
				IndicatorSize = 10,
				IndicatorColor = Color.White,
				SelectedIndicatorColor = Color.FromRgb(2, 175, 85),
				HideSingle = false,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(tipsIndicator, 7);
			tipsIndicator.SetBinding(IndicatorView.ItemsSourceProperty, "Tips");
			tipsIndicator.SetBinding(IndicatorView.PositionProperty, "PositionTips");
			footerGrid.Children.Add(tipsIndicator);

			recipesList.Footer = footerGrid;
			refreshView.Content = recipesList;
			contentGrid.Children.Add(refreshView);
			rootGrid.Children.Add(contentGrid);

			var tabBar = new TabBarView();
			Grid.SetRow(tabBar, 2);
			rootGrid.Children.Add(tabBar);

			var mainButton = new MainButton {
				Margin = new Thickness(0, 0, 3, -20),
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.End
			};
			Grid.SetRow(mainButton, 1);
			rootGrid.Children.Add(mainButton);

			var nameScope = Xamarin.Forms.Internals.NameScope.GetNameScope(this) ?? new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("recipesPage", this);
			if (StyleId == null) {
				StyleId = "recipesPage";
			}
			nameScope.RegisterName("bannerRecipes", bannerRecipes);
			if (bannerRecipes.StyleId == null) {
				bannerRecipes.StyleId = "bannerRecipes";
			}
			nameScope.RegisterName("cats", cats);
			if (cats.StyleId == null) {
				cats.StyleId = "cats";
			}

			Content = rootGrid;
		}

		/// <summary>
		/// Builds one category chip: black, green while selected; a tap opens the category picker
		/// through the page's OnSelCatCommand.
		/// </summary>
		private sealed class CategoryItemTemplate {
			internal object[] parentValues;
			internal RecipesPage root;
			public CategoryItemTemplate() {
			}
			/// <summary>
			/// Runs once per category cell and builds a new view tree each time.
			/// </summary>
			internal object LoadDataTemplate() {
				var grid = new Grid {
					Margin = new Thickness(0),
					Padding = new Thickness(3, 0)
				};
				var frame = new Frame {
					Margin = new Thickness(0),
					BorderColor = Color.Black,
					CornerRadius = 0,
					HasShadow = false,
					Padding = new Thickness(15, 0),
					BackgroundColor = Color.Black
				};
				// Compares against the bool true, not a string, so the chip turns green only while
				// the category's IsSelected is true.
				var selectedTrigger = new DataTrigger(typeof(Frame)) {
					Binding = new Binding("IsSelected"),
					Value = true
				};
				selectedTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#02AF55") });
				selectedTrigger.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex("#02AF55") });
				frame.Triggers.Add(selectedTrigger);
				var tapGestureRecognizer = new TapGestureRecognizer();
				// Bound through root because the cell's own BindingContext is the category. The
				// "." parameter passes that category to the command.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnSelCatCommand", source: root));
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				frame.GestureRecognizers.Add(tapGestureRecognizer);
				var content = new Grid {
					VerticalOptions = LayoutOptions.Center
				};
				content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
				var nameLabel = new Label {
					TextColor = Color.White,
					FontSize = 10,
					FontFamily = (string)Application.Current.Resources["NexaRustSansBlack03FontFamily"]
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");
				content.Children.Add(nameLabel);
				var arrow = new SvgCachedImage {
					Source = (ImageSource)new FFImageLoading.Forms.ImageSourceConverter().ConvertFromInvariantString("recipe_cat_arrow_down.svg"),
					WidthRequest = 8,
					HeightRequest = 8
				};
				Grid.SetColumn(arrow, 1);
				content.Children.Add(arrow);
				frame.Content = content;
				grid.Children.Add(frame);
				return grid;
			}
		}

		/// <summary>
		/// Builds one recipe card; a tap sends the recipe to the page's OnRecipeTapCommand.
		/// </summary>
		private sealed class RecipeItemTemplate {
			internal object[] parentValues;
			internal RecipesPage root;
			public RecipeItemTemplate() {
			}
			internal object LoadDataTemplate() {
				var recipeTemplate = new RecipeGridTemplate();
				var tapGestureRecognizer = new TapGestureRecognizer();
				// Finds the enclosing Page at runtime, so the command resolves only once the card
				// is attached under the page.
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnRecipeTapCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				recipeTemplate.GestureRecognizers.Add(tapGestureRecognizer);
				return recipeTemplate;
			}
		}

		/// <summary>
		/// Builds one tip card of the carousel; a tap sends the tip to the page's OnTipTapCommand.
		/// </summary>
		private sealed class TipItemTemplate {
			internal object[] parentValues;
			internal RecipesPage root;
			public TipItemTemplate() {
			}
			internal object LoadDataTemplate() {
				var tipTemplate = new Tips2Templates();
				var tapGestureRecognizer = new TapGestureRecognizer();
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnTipTapCommand", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
				tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				tipTemplate.GestureRecognizers.Add(tapGestureRecognizer);
				return tipTemplate;
			}
		}
	}
}
