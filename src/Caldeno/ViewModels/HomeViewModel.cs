/*
 * Feeds the home screen by fetching a phrase, banners, favourites, three recipe lists, brands and
 * tips through SessionManager, then copying each successful, non-empty result into a bound
 * collection. All requests start together in LoadDataAsync and are then awaited one by one, each
 * in its own try block, so one failing section leaves the others intact. The constructor runs the
 * first load, and OnAppearing reloads on every later visit. After each load a 15-second timer
 * advances the banner carousel until the page disappears. Commands push detail pages or switch
 * Shell routes, and the flags _loadingData and _bannerTimerRunning stop loads and timers from
 * overlapping.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Caldeno.Models;
using Caldeno.Resx;
using Caldeno.Views.Navigation;
using LanbeLia.Models;
using LanbeLia.Services;
using LanbeLia.Helpers;
using Caldeno.Helpers;

namespace Caldeno.ViewModels
{
    /// <summary>
    /// Bindable properties raise change notifications through BaseViewModel's SetProperty, which
    /// returns true only when the stored value actually changes.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        /// <summary>
        /// HeightBannerImage divides the screen width by this constant, so it works as the banner's
        /// width-to-height ratio.
        /// </summary>
        const double SizeBannerImage = 1.9946808815002441;

        /// <summary>
        /// Index of the banner shown in the carousel; the arrow commands keep it between 0 and
        /// BannerItems.Count - 1, and MovingBanner wraps it back to 0.
        /// </summary>
        private int _position;                
        public int Position { get => _position; set { SetProperty(ref _position, value); } }

        private int _positionTips;
        public int PositionTips { get => _positionTips; set { SetProperty(ref _positionTips, value); } }

        /// <summary>
        /// Starts as the localized home title and is replaced by the server phrase after a
        /// successful response, which can be null when the response carries no data.
        /// </summary>
        private string _frase = AppResources.HomePageTitle;       
        public string Frase { get => _frase; set { SetProperty(ref _frase, value); } }

        /// <summary>
        /// The collection instances never change; loads call Clear and Add on them so existing
        /// bindings keep pointing at the same objects.
        /// </summary>
        public ObservableCollection<Banner> BannerItems { get; } = new ObservableCollection<Banner>();

        /// <summary>
        /// Filled only for logged-in users, from the ParaTi response; its count decides
        /// MyTastesListStatus after each load.
        /// </summary>
        public ObservableCollection<Recipe> RecipesList1 { get; } = new ObservableCollection<Recipe>();

        /// <summary>
        /// Filled from the Novedades response, with the same first/last padding scheme as the other
        /// recipe lists.
        /// </summary>
        public ObservableCollection<Recipe> RecipesList2 { get; } = new ObservableCollection<Recipe>();

        /// <summary>
        /// Filled from the Tendencias response, with the same first/last padding scheme as the
        /// other recipe lists.
        /// </summary>
        public ObservableCollection<Recipe> RecipesList3 { get; } = new ObservableCollection<Recipe>();

        public ObservableCollection<Brand> Brands { get; } = new ObservableCollection<Brand>();

        public ObservableCollection<Tip> Tips { get; } = new ObservableCollection<Tip>();

        /// <summary>
        /// Set while LoadDataAsync runs, so a refresh or appearance during a load returns at once
        /// instead of starting a second set of requests.
        /// </summary>
        bool _loadingData;

        bool _loadingMyTastesData;

        /// <summary>
        /// The constructor already starts a load, so OnAppearing skips loading until that first
        /// load has finished and cleared this flag.
        /// </summary>
        bool _isFirstLoading = true;

        Recipe _selectedRecipe;

        bool _isRefreshing;
        /// <summary>
        /// Drives the pull-to-refresh indicator; ExecuteRefreshCommand sets it before awaiting the
        /// load and clears it afterwards.
        /// </summary>
        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }        

        string _searchRecipe = "";
        public string SearchRecipe { get => _searchRecipe; set => SetProperty(ref _searchRecipe, value); }

        /// <summary>
        /// Moves from Empty to Loading when a load starts, then to Loaded or Empty depending on
        /// whether RecipesList1 holds any items.
        /// </summary>
        ListStatus _myTastesListStatus = ListStatus.Empty;
        public ListStatus MyTastesListStatus { get => _myTastesListStatus; set => SetProperty(ref _myTastesListStatus, value); }

        /// <summary>
        /// MovingBanner returns this value, so clearing it in OnDisappearing stops the repeating
        /// timer on its next tick; each load sets it back to true.
        /// </summary>
        bool _keeMovingBanner = true;

        /// <summary>
        /// True while a banner timer is scheduled, so LoadDataAsync never starts a second timer
        /// alongside one that is still ticking.
        /// </summary>
        bool _bannerTimerRunning;

        bool _checkingMyTastes;     

        /// <summary>
        /// Selecting a recipe navigates to its detail page; OnSelectRecipe then resets the value to
        /// null, so choosing the same recipe again counts as a change.
        /// </summary>
        public Recipe SelectedRecipe
        {
            get => _selectedRecipe;
            set
            {
                if (SetProperty(ref _selectedRecipe, value))
                {
                    OnSelectRecipe();
                }
            }
        }

        int _firstVisibleItemIndex;
        /// <summary>
        /// Reported by the tips list view; a change re-evaluates both arrow states because each
        /// depends on the visible range.
        /// </summary>
        public int FirstVisibleItemIndex { get => _firstVisibleItemIndex; set {
                if (SetProperty(ref _firstVisibleItemIndex, value))
                {
                    OnPropertyChanged("LeftArrowEnabled");
                    OnPropertyChanged("RightArrowEnabled");
                }
            
            } }

        /// <summary>
        /// -1 means the view has not yet reported a last visible tip; RightArrowEnabled treats that
        /// as enabled.
        /// </summary>
        int _lastVisibleItemIndex = -1;
        public int LastVisibleItemIndex { get => _lastVisibleItemIndex; set {
                if (SetProperty(ref _lastVisibleItemIndex, value))
                {
                    OnPropertyChanged("LeftArrowEnabled");
                    OnPropertyChanged("RightArrowEnabled");
                }
            
            } }

        /// <summary>
        /// The left arrow is active whenever the first visible tip is not the first tip.
        /// </summary>
        public bool LeftArrowEnabled => FirstVisibleItemIndex > 0;

        /// <summary>
        /// Example with 5 tips: when the last visible index is 3, 3 &lt; 4 keeps the arrow enabled;
        /// at 4 it is disabled. The arrow stays enabled while the index is still -1.
        /// </summary>
        public bool RightArrowEnabled => LastVisibleItemIndex == -1 || LastVisibleItemIndex < Tips?.Count - 1;

        /// <summary>
        /// Set by the view; ExecuteTapArrowCommand calls it with the tip index to scroll to and
        /// whether that tip should align at the start or the end.
        /// </summary>
        public Action<int, ScrollToPosition> TapArrow { get; set; }

        /// <summary>
        /// Screen width converted from pixels to device-independent units; for example, 1080 pixels
        /// at density 2.75 gives about 392.7.
        /// </summary>
        public double WidthBannerImage => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;
        
        /// <summary>
        /// Continuing that example, 392.7 divided by the ratio constant gives a banner height of
        /// about 196.9 units.
        /// </summary>
        public double HeightBannerImage => WidthBannerImage / SizeBannerImage;

        public Command OnLeftBannerCommand { get; }

        public Command OnRightBannerCommand { get; }

        public Command OnTipTapCommand { get; }

        public Command OnRecipeTapCommand { get; }

        public Command RefreshCommand { get; }

        public Command SearchCommand { get; }

        public Command OnTapArrowCommand { get; }

        public Command OnTapFavoriteCommand { get; }

        public Command OnBrandTapCommand { get; }

        /// <summary>
        /// Inverse of the guest flag in AppMobileSettings, read each time the binding asks for it.
        /// </summary>
        public bool IsNotGuest => !AppMobileSettings.IsGuestUser;

        /// <summary>
        /// Wires the collection handlers and commands, then starts the first load without awaiting
        /// it; IsBusy stays true until the load's finally block clears it.
        /// </summary>
        public HomeViewModel()
        {
            // Each handler raises a property change named after its collection whenever items are
            // added, removed or cleared.
            BannerItems.CollectionChanged += BannerItems_CollectionChanged;
            RecipesList1.CollectionChanged += RecipesList1_CollectionChanged;
            RecipesList2.CollectionChanged += RecipesList2_CollectionChanged;
            RecipesList3.CollectionChanged += RecipesList3_CollectionChanged;
            Brands.CollectionChanged += Brands_CollectionChanged;
            Tips.CollectionChanged += Tips_CollectionChanged;

            OnLeftBannerCommand = new Command(ExecuteLeftBannerCommand);
            OnRightBannerCommand = new Command(ExecuteRightBannerCommand);
            OnTipTapCommand = new Command<Tip>(ExecuteTipTapCommand);
            OnRecipeTapCommand = new Command<Recipe>(ExecuteRecipeTapCommand);
            // The refresh command is typed on Recipe, but the handler ignores its argument.
            RefreshCommand = new Command<Recipe>(ExecuteRefreshCommand);
            SearchCommand = new Command(ExecuteSerachCommand);
            OnTapArrowCommand = new Command<string>(ExecuteTapArrowCommand);
            OnTapFavoriteCommand = new Command<Recipe>(ExecuteTapFavoriteRecipeCommand);
            OnBrandTapCommand = new Command<Brand>(ExecuteBrandTapCommand);

            IsBusy = true;
            LoadDataAsync();
        }

        private void BannerItems_CollectionChanged(object sender, 
                           System.Collections.Specialized.NotifyCollectionChangedEventArgs e) 
        {
            OnPropertyChanged("BannerItems");
        }

        private void RecipesList3_CollectionChanged(object sender,
                    System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("RecipesList3");
        }

        private void RecipesList2_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("RecipesList2");
        }

        private void RecipesList1_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {

            OnPropertyChanged("RecipesList1");
            
        }

        private void Brands_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Brands");
        }

        private void Tips_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged("Tips");
        }

        /// <summary>
        /// Runs from the SelectedRecipe setter; any navigation exception is caught, so a failed
        /// push leaves the selection unchanged.
        /// </summary>
        async void OnSelectRecipe()
        {
            try
            {
                if (SelectedRecipe != null)
                {
                    await Shell.Current.Navigation.PushAsync(new RecipeDetailsPage(SelectedRecipe));
                    // Setting null re-enters the setter and calls this method again, which does
                    // nothing because the selection is null.
                    SelectedRecipe = null;
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// async void, so the base class does not wait for the reload started here; it runs only
        /// after the first load has finished.
        /// </summary>
        public override async void OnAppearing()
        {
            base.OnAppearing();

            if (!_isFirstLoading)
                await LoadDataAsync();
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // Only flags the banner timer to stop; the timer ends on its next tick, when
            // MovingBanner returns false.
            _keeMovingBanner = false;
        }

        /// <summary>
        /// Steps the carousel back, stopping at the first banner.
        /// </summary>
        void ExecuteLeftBannerCommand(object obj)
        {
            if (Position > 0)
            {
                Position--;
            }
        }

        /// <summary>
        /// Steps forward, stopping at the last banner; with no banners Count - 1 is -1, so Position
        /// stays put.
        /// </summary>
        void ExecuteRightBannerCommand(object obj)
        {

            if (Position < BannerItems.Count - 1)
            {
                Position++;
            }

        }

        /// <summary>
        /// Only "left" and "right" are handled; any other string does nothing. The pre-increment
        /// and pre-decrement go through the property setters, so arrow states update before the
        /// view is told to scroll.
        /// </summary>
        void ExecuteTapArrowCommand(string option)
        {
            if (option == "left")
            {
                if (FirstVisibleItemIndex > 0)
                {
                    // Example: with the first visible index at 2, it becomes 1 and the view
                    // scrolls so tip 1 sits at the start.
                    TapArrow?.Invoke(--FirstVisibleItemIndex, ScrollToPosition.Start);
                }
            }
            else if (option == "right")
            {
                // When the view has not reported a range yet, the index moves from -1 to 0 so the
                // next step counts from the first tip.
                if (LastVisibleItemIndex == -1)
                {
                    LastVisibleItemIndex++;
                }

                if (LastVisibleItemIndex < Tips?.Count - 1)
                {
                    // Example with 5 tips starting from -1: the index becomes 0, then 1, and the
                    // view scrolls so tip 1 sits at the end.
                    TapArrow?.Invoke(++LastVisibleItemIndex, ScrollToPosition.End);
                }
            }
        }

        /// <summary>
        /// A null recipe is ignored; navigation exceptions are caught so the tap has no further
        /// effect.
        /// </summary>
        private async void ExecuteRecipeTapCommand(Recipe r)
        {
            if (r == null)
                return;

            try
            {
                await Shell.Current.Navigation.PushAsync(new RecipeDetailsPage(r));
            }
            catch (System.Exception e)
            {
            }
        }

        private async void ExecuteTipTapCommand(Tip t)
        {
            // Passes a snapshot of the current tips, so later reloads of Tips do not change the
            // list handed to the detail page.
            await Shell.Current.Navigation.PushAsync(new TipDetailsPage(t, Tips?.ToList()));
        }

        /// <summary>
        /// A blank or whitespace search is ignored; otherwise the text is passed unchanged to the
        /// results page.
        /// </summary>
        private async void ExecuteSerachCommand(object obj)
        {
            if (string.IsNullOrWhiteSpace(SearchRecipe))
                return;

            await Shell.Current.Navigation.PushAsync(new SearchResultRecipesPage(SearchRecipe));
        }

        /// <summary>
        /// If a load is already running, LoadDataAsync returns at once, so the indicator only
        /// flashes briefly.
        /// </summary>
        private async void ExecuteRefreshCommand(Recipe obj)
        {
            
            IsRefreshing = true;           

            await LoadDataAsync();

            IsRefreshing = false;
        }

        private async void ExecuteTapFavoriteRecipeCommand(Recipe recipe)
        {
        }

        /// <summary>
        /// Stores the category id, the brand's Url and the by-category flag in AppMobileSettings
        /// before the absolute route change, so they are set when navigation to the recipes tab
        /// begins.
        /// </summary>
        private async void ExecuteBrandTapCommand(Brand brand)
        {           
            if (brand == null)
                return;
            
            AppMobileSettings.OnRecipesByCategory = true;
            AppMobileSettings.OnRecipeCategoryId = "8";
            AppMobileSettings.OnRecipeSubCategoryUrl = brand.Url;
            await Shell.Current.GoToAsync("//recipes");
        }

        /// <summary>
        /// Timer callback: Device.StartTimer repeats it as long as it returns true. Position is
        /// changed on the main thread because it is bound to the view. Example with 4 banners:
        /// Position 3 wraps to 0.
        /// </summary>
        bool MovingBanner()
        {
            if (Position < BannerItems.Count - 1)
            {
                Device.InvokeOnMainThreadAsync(() => Position++);
            }
            else
            {
                Device.InvokeOnMainThreadAsync(() => Position = 0);
            }

            // Clearing the running flag when stopping lets the next load start a fresh timer.
            if (!_keeMovingBanner)
                _bannerTimerRunning = false;
            return _keeMovingBanner;
        }

        /// <summary>
        /// Fills every collection with fixed sample items, using the same edge padding and margin
        /// layout that the real load applies.
        /// </summary>
        async void LoadMockData()
        {
            BannerItems.Add(new Banner { Id = "1", Name = "Banner 1", Image = "banner_image" });
            BannerItems.Add(new Banner { Id = "2", Name = "Banner 2", Image = "banner_image" });
            BannerItems.Add(new Banner { Id = "3", Name = "Banner 3", Image = "banner_image" });
            BannerItems.Add(new Banner { Id = "4", Name = "Banner 4", Image = "banner_image" });

            RecipesList1.Add(new Recipe { Name = "TINGA DE POLLO", Image = "https://media.example/recetas/2_Tinga_Pollo.jpg", Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.", Minutes = "40" });
            RecipesList1.Add(new Recipe { Name = "PIZZA", Image = "https://media.example/recetas/137_PizzaSupernutritiva.jpg", Description = "Nombre de la receta Lorem ipsum….", Minutes = "45" });
            RecipesList1.Add(new Recipe { Name = "TINGA DE POLLO", Image = "https://media.example/recetas/2_Tinga_Pollo.jpg", Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.", Minutes = "40" });
            RecipesList1.Add(new Recipe { Name = "PIZZA", Image = "https://media.example/recetas/137_PizzaSupernutritiva.jpg", Description = "Nombre de la receta Lorem ipsum….", Minutes = "45" });
            RecipesList1.Add(new Recipe { Name = "TINGA DE POLLO", Image = "https://media.example/recetas/2_Tinga_Pollo.jpg", Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.", Minutes = "40" });

            try
            {
                // The first card gets 19 units on the left and the last gets 16 on the left and 19
                // on the right; First and Last throw on an empty list, hence the try.
                RecipesList1.First().Padding = new Thickness(19, 0, 0, 0);
                RecipesList1.Last().Padding = new Thickness(16, 0, 19, 0);
            }
            catch
            {
            }

            RecipesList2.Add(new Recipe { Name = "TINGA DE POLLO", Image = "https://media.example/recetas/2_Tinga_Pollo.jpg", Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.", Minutes = "40" });
            RecipesList2.Add(new Recipe { Name = "PIZZA", Image = "https://media.example/recetas/137_PizzaSupernutritiva.jpg", Description = "Nombre de la receta Lorem ipsum….", Minutes = "45" });
            RecipesList2.Add(new Recipe { Name = "TINGA DE POLLO", Image = "https://media.example/recetas/2_Tinga_Pollo.jpg", Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.", Minutes = "40" });
            RecipesList2.Add(new Recipe { Name = "PIZZA", Image = "https://media.example/recetas/137_PizzaSupernutritiva.jpg", Description = "Nombre de la receta Lorem ipsum….", Minutes = "45" });
            RecipesList2.Add(new Recipe { Name = "TINGA DE POLLO", Image = "https://media.example/recetas/2_Tinga_Pollo.jpg", Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.", Minutes = "40" });

            try
            {
                RecipesList2.First().Padding = new Thickness(19, 0, 0, 0);
                RecipesList2.Last().Padding = new Thickness(16, 0, 19, 0);
            }
            catch
            {
            }

            RecipesList3.Add(new Recipe { Name = "TINGA DE POLLO", Image = "https://media.example/recetas/2_Tinga_Pollo.jpg", Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.", Minutes = "40" });
            RecipesList3.Add(new Recipe { Name = "PIZZA", Image = "https://media.example/recetas/137_PizzaSupernutritiva.jpg", Description = "Nombre de la receta Lorem ipsum….", Minutes = "45" });
            RecipesList3.Add(new Recipe { Name = "TINGA DE POLLO", Image = "https://media.example/recetas/2_Tinga_Pollo.jpg", Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.", Minutes = "40" });
            RecipesList3.Add(new Recipe { Name = "PIZZA", Image = "https://media.example/recetas/137_PizzaSupernutritiva.jpg", Description = "Nombre de la receta Lorem ipsum….", Minutes = "45" });
            RecipesList3.Add(new Recipe { Name = "TINGA DE POLLO", Image = "https://media.example/recetas/2_Tinga_Pollo.jpg", Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.", Minutes = "40" });

            try
            {
                RecipesList3.First().Padding = new Thickness(19, 0, 0, 0);
                RecipesList3.Last().Padding = new Thickness(16, 0, 19, 0);
            }
            catch
            {
            }

            Brands.Add(new Brand { Image = "icon_barilla" });
            Brands.Add(new Brand { Image = "icon_mccornick" });
            Brands.Add(new Brand { Image = "icon_bufalo" });
            Brands.Add(new Brand { Image = "icon_donamaria" });
            Brands.Add(new Brand { Image = "icon_dorvafen" });
            Brands.Add(new Brand { Image = "icon_delfuerte" });

            // Brands use margins instead of padding, with 29 units at the outer edges.
            Brands.First().Margin = new Thickness(29, 0, 0, 0);
            Brands.Last().Margin = new Thickness(25, 0, 29, 0);

            Tips.Add(new Tip { Id = "1", Image = "tips_image", Title = "¿CÓMO SABER SI UN HUEVO SIRVE?", Content = "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit." });
            Tips.Add(new Tip { Id = "2", Image = "tips_image", Title = "¿CÓMO SABER SI UN HUEVO SIRVE?", Content = "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit." });
            Tips.Add(new Tip { Id = "3", Image = "tips_image", Title = "¿CÓMO SABER SI UN HUEVO SIRVE?", Content = "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit." });
            Tips.Add(new Tip { Id = "4", Image = "tips_image", Title = "¿CÓMO SABER SI UN HUEVO SIRVE?", Content = "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit." });
            Tips.Add(new Tip { Id = "5", Image = "tips_image", Title = "¿CÓMO SABER SI UN HUEVO SIRVE?", Content = "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit." });

            try
            {
                // Tips get outer margins of 19 units only at the first and last items.
                Tips.First().Margin = new Thickness(19, 0, 0, 0);
                Tips.Last().Margin = new Thickness(0, 0, 19, 0);
            }
            catch
            {
            }

        }

        /// <summary>
        /// A running load returns at once. Otherwise the flag is set, connectivity is checked,
        /// every request is started, and the results are applied in a fixed order: phrase, banners,
        /// favourites, tastes, recent, trending, brands, tips.
        /// </summary>
        async Task LoadDataAsync()
        {
            if (_loadingData)
            {
                // Clears the busy state even though this call does nothing, so an extra caller
                // does not leave a spinner showing.
                IsBusy = false;
                return;
            }

            _loadingData = true;

            try
            {
                // With no connection an alert is shown and the method returns; the finally block
                // still clears the flags and restarts the banner timer.
                if (!App.IsInternetAvailable)
                {
                    AlertManager.NoInternetAlert(false);
                    return;
                }

                MyTastesListStatus = ListStatus.Loading;

                // All tasks are created before any await, so the requests run concurrently; each
                // later await only waits for its own result.
                Task<Response<FraseResponse, ErrorResponse>> fraseTask = SessionManager.Instance.Frase();
                Task<Response<BannersResponse, ErrorResponse>> bannerTask = SessionManager.Instance.Banners();
                Task<Response<Caldeno.Models.Api.RecipesDataResponse, ErrorResponse>> favoritesTask = SessionManager.Instance.Favoritos();
                Task<Response<LanbeLia.Models.Api.RecipesResponse, ErrorResponse>> recentTask = SessionManager.Instance.Novedades();
                Task<Response<LanbeLia.Models.Api.RecipesResponse, ErrorResponse>> trendingTask = SessionManager.Instance.Tendencias();
                Task<Response<LanbeLia.Models.Api.CategoriasResponse, ErrorResponse>> brandTask = SessionManager.Instance.Marcas();
                Task<Response<LanbeLia.Models.Api.TipsResponse, ErrorResponse>> tipsTask = SessionManager.Instance.Tips();

                // Stays null for logged-out users; the later await is guarded by the same IsLogin
                // check.
                Task<Response<Caldeno.Models.Api.MyTastesResponse, ErrorResponse>> myTastesTask = null;
                if (AppMobileSettings.IsLogin)
                {
                    myTastesTask = SessionManager.Instance.ParaTi();
                }

                try
                {
                    var fraseResponse = await fraseTask;

                    if (fraseResponse.IsSuccess)
                    {
                        Frase = fraseResponse.SuccessResponse?.Data?.FirstOrDefault()?.Frase;
                    }
                }
                catch (Exception e)
                {
                }

                try
                {
                    var bannersResponse = await bannerTask;

                    if (bannersResponse.IsSuccess)
                    {
                        // Banners are replaced only when the response holds at least one item, so
                        // an empty or failed answer keeps the previous banners.
                        if (bannersResponse?.SuccessResponse?.Data?.Count > 0)
                        {
                            BannerItems?.Clear();

                            foreach (var bannerModel in bannersResponse?.SuccessResponse?.Data)
                            {
                                BannerItems.Add(Banner.FromBannerModel(bannerModel));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                }

                try
                {
                    var favoritesResponse = await favoritesTask;

                    // The whole response, successful or not, is passed to App.UpdateFavs.
                    App.UpdateFavs(favoritesResponse);                   
                }
                catch (Exception e)
                {
                }

                try
                {
                    if (AppMobileSettings.IsLogin)
                    {
                        var myTastesResponse = await myTastesTask;

                        if (myTastesResponse.IsSuccess)
                        {
                            if (myTastesResponse.SuccessResponse?.Data?.Count > 0)
                            {
                                RecipesList1?.Clear();

                                foreach (var recipeModel in myTastesResponse.SuccessResponse?.Data)
                                {
                                    // Every card starts with 16 units of left padding. Afterwards
                                    // the first gets (19,0,0,0) and the last keeps its left
                                    // padding and gains 19 on the right. With one card, the same
                                    // object ends up with (19,0,19,0).
                                    RecipesList1.Add(Recipe.FromRecipeModel(recipeModel, new Thickness(16, 0, 0, 0)));
                                }

                                try
                                {
                                    RecipesList1.First().Padding = new Thickness(19, 0, 0, 0);
                                    var lastRecipe = RecipesList1.Last();
                                    lastRecipe.Padding = new Thickness(lastRecipe.Padding.Left, 0, 19, 0);
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                }
                finally
                {
                    // Runs even when the user is logged out or the request fails, so items left
                    // over from an earlier load still count as Loaded.
                    MyTastesListStatus = RecipesList1?.Count > 0 ? ListStatus.Loaded : ListStatus.Empty;
                }

                try
                {
                    var recentResponse = await recentTask;

                    if (recentResponse.IsSuccess)
                    {
                        // These responses are lists of recipes themselves, unlike the tastes
                        // response, which wraps its list in Data.
                        if(recentResponse.SuccessResponse?.Count > 0)
                        {
                            RecipesList2?.Clear();

                            foreach (var recipeModel in recentResponse.SuccessResponse)
                            {
                                RecipesList2.Add(Recipe.FromRecipeModel(recipeModel, new Thickness(16, 0, 0, 0)));
                            }

                            try
                            {
                                RecipesList2.First().Padding = new Thickness(19, 0, 0, 0);
                                var lastRecipe = RecipesList2.Last();
                                lastRecipe.Padding = new Thickness(lastRecipe.Padding.Left, 0, 19, 0);
                            }
                            catch
                            {
                            }
                        }                       
                    }
                }
                catch (Exception e)
                {
                }

                try
                {
                    var trendingResponse = await trendingTask;

                    if (trendingResponse.IsSuccess)
                    {
                        if (trendingResponse.SuccessResponse?.Count > 0)
                        {
                            RecipesList3?.Clear();

                            foreach (var recipeModel in trendingResponse.SuccessResponse)
                            {
                                RecipesList3.Add(Recipe.FromRecipeModel(recipeModel, new Thickness(16, 0, 0, 0)));
                            }

                            try
                            {
                                RecipesList3.First().Padding = new Thickness(19, 0, 0, 0);
                                var lastRecipe = RecipesList3.Last();
                                lastRecipe.Padding = new Thickness(lastRecipe.Padding.Left, 0, 19, 0);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                }

                try
                {
                    var brandResponse = await brandTask;

                    if (brandResponse.IsSuccess)
                    {
                        // Brands come from the Categorias of the first element of the response; an
                        // empty response or an empty first group leaves the current brands.
                        if (brandResponse.SuccessResponse?.FirstOrDefault()?.Categorias?.Count > 0)
                        {
                            Brands?.Clear();

                            foreach (var categoriaModel in brandResponse.SuccessResponse.FirstOrDefault()?.Categorias)
                            {
                                Brands.Add(Brand.FromCategoriaModel(categoriaModel));
                            }

                            try
                            {
                                // Brand edges use 17 units; the last brand keeps its own left
                                // margin, so a single brand gets 17 on both sides.
                                Brands.FirstOrDefault().Margin = new Thickness(17, 0, 0, 0);
                                var lastBrand = Brands.LastOrDefault();
                                lastBrand.Margin = new Thickness(lastBrand.Margin.Left, 0, 17, 0);
                            }
                            catch
                            {
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                }

                try
                {
                    var tipsResponse = await tipsTask;

                    if (tipsResponse.IsSuccess)
                    {
                        if (tipsResponse.SuccessResponse?.Count > 0)
                        {
                            // Tips are replaced without edge margins here, unlike the sample data.
                            Tips?.Clear();

                            foreach (var tipModel in tipsResponse.SuccessResponse)
                            {
                                Tips.Add(Tip.FromTipModel(tipModel));
                            }                            
                        }
                    }
                }
                catch (Exception e)
                {
                }
            }
            catch (Exception e)
            {
                try
                {
                    // Reached only if something outside the per-section blocks throws; the status
                    // is still set from whatever RecipesList1 holds.
                    MyTastesListStatus = RecipesList1?.Count > 0 ? ListStatus.Loaded : ListStatus.Empty;
                }
                catch
                {
                }
            }
            finally
            {
                // Always runs, so the guard flags and the busy state are reset even after an early
                // return or an error.
                _loadingData = false;
                _isFirstLoading = false;
                IsBusy = false;

                // If the page disappears and reappears before the next tick, the timer that is
                // still running simply keeps going. If a tick has already stopped it, the running
                // flag is false and a new 15-second timer starts here.
                _keeMovingBanner = true;
                if (!_bannerTimerRunning)
                {
                    _bannerTimerRunning = true;
                    Device.StartTimer(TimeSpan.FromSeconds(15), MovingBanner);
                }
            }
        }
    }
}
