/*
 * Drives a profile screen: it shows the signed-in user's name, photo and three counters, and fills
 * a single shared recipe/tip collection (List) whose content depends on the selected tab. The tabs
 * are 1 for recipes from ParaTi, 2 for recipes from the user's top lists, 3 for favourites and 4
 * for favourite tips. Data comes from SessionManager requests. Every loader clears List, refills
 * it and sets RecipeListStatus. Top lists are kept in AllTagsList and spread alternately over
 * TopsList1 and TopsList2 for a two-column layout. Per-loader busy flags stop overlapping loads,
 * and _topsReloadPending replays a tab reload that arrives while the initial load still holds the
 * shared top-list flag.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Transformations;
using Caldeno.Helpers;
using Caldeno.Models;
using Caldeno.Models.Api;
using Caldeno.Views.Navigation;
using LanbeLia.Helpers;
using LanbeLia.Models;
using LanbeLia.Models.Api;
using LanbeLia.Services;
using LanbeLia.Services.Geofence;
using Plugin.Geofence;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using System.Collections.ObjectModel;




namespace Caldeno.ViewModels
{
    /// <summary>
    /// Relies on BaseViewModel's SetProperty and OnPropertyChanged, so every status, count or
    /// collection change here reaches bound views through those two calls.
    /// </summary>
    public class YourInfoViewModel : BaseViewModel
    {
        #region Fields
        /// <summary>
        /// These three fields are static, so the tap timing and counter used by
        /// ExecuteTapOnImageCommand last for the whole process and are shared by every instance of
        /// this view model.
        /// </summary>
        static DateTime lastTaptime = DateTime.Now;
        static DateTime now = DateTime.Now;
        static int developCounter;

        /// <summary>
        /// An empty or whitespace value makes the ProfileImage getter return the built-in
        /// "tab_profile_sel" image instead.
        /// </summary>
        string _profileImage = "";
        /// <summary>
        /// Shown only until LoadUserDataAsync copies the cached name from AppMobileSettings or the
        /// Firebase lookup supplies one.
        /// </summary>
        string _userName = "------";
        /// <summary>
        /// Holds the selected tab. OnTabSelected maps 1 to 4 onto the four loaders, and starting at
        /// 1 opens the screen on the ParaTi recipes.
        /// </summary>
        int _tabSelcted = 1;
        /// <summary>
        /// The counters are strings because each one is assigned together with a string field of
        /// AppMobileSettings in a single chained assignment.
        /// </summary>
        string _numFavs = "0";
        string _numberLists = "0";
        string _numberTips = "0";
        int _numberColumn =2;



        /// <summary>
        /// Re-entry guard for LoadUserDataAsync. It is cleared as soon as the synchronous part
        /// returns, not when the Firebase callback arrives.
        /// </summary>
        bool _loadingData;
        /// <summary>
        /// Bound visibility flag for the top-list chips. The TabSelected setter makes it true only
        /// for tab 2.
        /// </summary>
        bool _showLists;
        /// <summary>
        /// Stores the tab that was active before a TabSelectCommand, so a parameter that cannot be
        /// parsed puts the same tab back.
        /// </summary>
        int _preTabSelcted;
        /// <summary>
        /// Master list of the user's top lists. TopsList1 and TopsList2 hold the same ListTop
        /// objects split into even and odd positions for the two chip columns.
        /// </summary>
        public ObservableCollection<ListTop> AllTagsList { get; } = new ObservableCollection<ListTop>();
        public ObservableCollection<ListTop> TopsList1 { get; } = new ObservableCollection<ListTop>();
        public ObservableCollection<ListTop> TopsList2 { get; } = new ObservableCollection<ListTop>();
        /// <summary>
        /// One collection shared by all four tabs. Each loader clears it before refilling, so only
        /// the most recently loaded tab's items are in it.
        /// </summary>
        public ObservableCollection<ListModel> List { get; } = new ObservableCollection<ListModel>();



        bool _isLoading;
        /// <summary>
        /// Shared by LoadInitDataAsync and LoadTopsAsync, because both rebuild AllTagsList and the
        /// columns. While one of them holds it, the other backs off.
        /// </summary>
        bool _isloadingListsTops;
        bool _isRefreshing;
        /// <summary>
        /// Set when a chip's selection is toggled and consumed by ExecuteLoadListCommand. The
        /// recipe list is rebuilt only when a selection really changed.
        /// </summary>
        bool _topSelectedHasChanged;
        /// <summary>
        /// Stays true until the first LoadInitDataAsync run finishes. On that run the ParaTi
        /// recipes are fetched together with the counters, and OnAppearing does not start a second
        /// load.
        /// </summary>
        bool _isFirstLoadIniData = true;
        bool _isFirstListsTops = true;
        /// <summary>
        /// Set by LoadTopsAsync when it finds the shared flag taken. LoadInitDataAsync checks it at
        /// the end and reruns the current tab's loader.
        /// </summary>
        bool _topsReloadPending;

        /// <summary>
        /// Each of these four flags guards a single loader. A second call to that loader while it
        /// is running returns at once and does not queue.
        /// </summary>
        bool _isLoadingForYou;
        bool _isLoadingTopRecipes;
        bool _isLoadingFavs;
        bool _isLoadingTipsFavs;

        /// <summary>
        /// Starts as Loading so Message stays empty and no "nothing to show" text appears before
        /// the first data arrives.
        /// </summary>
        ListStatus _recipesListStatus = ListStatus.Loading;
        ListStatus _topsListStatus;

        #endregion

        #region ctor

        public YourInfoViewModel()
        {
            // Each handler raises PropertyChanged for the whole collection property, so bindings
            // that read the property itself see changes too. OnAppearing and OnDisappearing attach
            // and detach these handlers again.
            this.AllTagsList.CollectionChanged += this.AllTagsList_CollectionChanged;
            this.TopsList1.CollectionChanged += this.TopsList1_CollectionChanged;
            this.TopsList2.CollectionChanged += this.TopsList2_CollectionChanged;
            this.List.CollectionChanged += this.List_CollectionChanged;


            this.OnYouInfoCommand = new Command(this.ExecuteYourInfoCommand);
            this.OnConfigCommand = new Command(this.ExecuteConfigCommand);
            this.OnRecipeTapCommand = new Command<ListModel>(this.ExecuteRecipeTapCommand);
            this.OnTipTapCommand = new Command<ListModel>(this.ExecuteTipTapCommand);
            this.OnSelectTopList = new Command<ListTop>(this.ExecuteSelectTopListCommand);
            this.OnDeleteTopList = new Command<ListTop>(this.ExecuteDeleteTopListCommand);
            this.LoadListCommand = new Command(this.ExecuteLoadListCommand);
            this.ReloadCommand = new Command(this.ExecuteReloadCommand);
            this.TabSelectCommand = new Command<string>(this.ExecuteTabSelectCommand);
            this.RefreshCommand = new Command(this.ExecuteRefreshCommand);
            this.OnFavoriteCommand = new Command<ListModel>(this.ExecuteFavoriteCommand);
            this.OnDeleteTipCommand = new Command<ListModel>(this.ExecuteDeleteTipFavCommand);
            this.TapOnImageCommand = new Command(this.ExecuteTapOnImageCommand);

            // Neither load is awaited. LoadInitDataAsync runs until its first await and then
            // returns, and the rest completes while the page is being built.
            RecipeListStatus = ListStatus.Loading;
            LoadUserDataAsync();
            LoadInitDataAsync();
        }
        #endregion

        #region Lifecycle Methods
        /// <summary>
        /// Runs again each time the page is shown. A reload happens only once the first
        /// LoadInitDataAsync has finished, so a first appearance during the constructor's load does
        /// not start a second one.
        /// </summary>
        public async override void OnAppearing()
        {
            base.OnAppearing();


            // Detaches and reattaches the collection handlers, which keeps exactly one
            // subscription even though the constructor already attached them.
            this.InitCollections();


            if (_isFirstLoadIniData == false)
            {
                RecipeListStatus = ListStatus.Loading;
                LoadUserDataAsync();
                LoadInitDataAsync();
            }
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();

            // While the page is hidden, background loads can still change the collections, but no
            // collection PropertyChanged is raised until OnAppearing reattaches the handlers.
            this.RemoveCollections();
        }

        /// <summary>
        /// Refreshes the three counters and the top-list columns. On the first run it also fills
        /// List with ParaTi recipes. On later runs it hands List over to OnTabSelected for the
        /// current tab. The SessionManager requests are all started before any is awaited, so they
        /// run at the same time and are then collected one by one.
        /// </summary>
        async Task LoadInitDataAsync()
        {
            // With no connection the status becomes Reload, so Message shows the failed-load text.
            // The busy and first-run flags are left as they were.
            if (!App.IsInternetAvailable)
            {
                RecipeListStatus = ListStatus.Reload;
                await AlertManager.NoInternetAlertAsync(false);
                return;
            }

            // Returns without queueing if LoadTopsAsync or an earlier run of this method still
            // holds the shared flag.
            if (_isloadingListsTops)
                return;

            _isloadingListsTops = true;

            try
            {
                // Clears List before any request. The first run refills it below and later runs
                // refill it through OnTabSelected.
                List?.Clear();

                #region list
                // Calling these methods without awaiting them starts all the requests at once.
                // ParaTi is requested only on the first run, because later runs reload through the
                // tab loaders instead.
                var listCollection = SessionManager.Instance.ListasTop();
                var favResponseTask = SessionManager.Instance.Favoritos();
                var tipFavsTask = SessionManager.Instance.TipsFavs();
                Task<Response<MyTastesResponse, ErrorResponse>> forYouResponseTask = null;
                if (_isFirstLoadIniData)
                {
                    forYouResponseTask = SessionManager.Instance.ParaTi();
                }

                var listTop = await listCollection;
                // A failed or empty response counts as zero. For example, Data being null gives
                // "0", and that string goes to both the setting and the bound property.
                NumberLists = LanbeLia.Helpers.AppMobileSettings.UserMyTopList = $"{listTop.SuccessResponse?.Data?.Count ?? 0}";

                var favResponse = await favResponseTask;
                // The favourites response is passed to App.UpdateFavs before the counter is taken
                // from the same response.
                App.UpdateFavs(favResponse);
                NumberFavs = LanbeLia.Helpers.AppMobileSettings.UserMyfavs = $"{favResponse.SuccessResponse?.Data?.Count ?? 0}";


                var tipResponse = await tipFavsTask;
                NumberTips = LanbeLia.Helpers.AppMobileSettings.UserMyTips = $"{tipResponse.SuccessResponse?.Data?.Count ?? 0}";


               
                #endregion


            
                #region Data
                // The forYouResponseTask started above is awaited only on this first-run branch,
                // which is the same condition under which it was created.
                if (_isFirstLoadIniData)
                {

                    var forYouResponse = await forYouResponseTask;

                    if (forYouResponse.IsSuccess && forYouResponse.SuccessResponse?.Data?.Count > 0)
                    {
                        var i = 0;
                        foreach (var r in forYouResponse.SuccessResponse.Data)
                        {
                            // Two-column layout. Even indexes get 16 left and 8 right, and odd
                            // indexes get 8 left and 16 right. For five recipes, indexes 0, 2 and
                            // 4 sit in the left column and 1 and 3 in the right.
                            if (i % 2 == 0)
                            {
                                List.Add(new ListModel
                                {
                                    IsRecipe = true,
                                    Recipe = Recipe.FromRecipeModel(r, new Thickness(16, 7, 8, 7))
                                });
                            }
                            else
                            {
                                List.Add(new ListModel
                                {
                                    IsRecipe = true,
                                    Recipe = Recipe.FromRecipeModel(r, new Thickness(8, 7, 16, 7))
                                });
                            }
                            ++i;
                        }
                        // The first two items form the top row, and their top padding is raised
                        // from 7 to 14 while the other sides are kept. Any failure here is
                        // swallowed so the status below is still set.
                        try
                        {
                            if (List?.Count > 0)
                                List[0].Recipe.Padding = new Thickness(List[0].Recipe.Padding.Left, 14, List[0].Recipe.Padding.Right, List[0].Recipe.Padding.Bottom);
                            if (List?.Count > 1)
                                List[1].Recipe.Padding = new Thickness(List[1].Recipe.Padding.Left, 14, List[1].Recipe.Padding.Right, List[1].Recipe.Padding.Bottom);
                        }
                        catch  { }
                    }

                    // Completed if anything was added. A failed or empty ParaTi response ends as
                    // Empty.
                    RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
                }
                else
                {
                    // After the first run, List is filled by the loader that matches the current
                    // tab rather than always with ParaTi recipes.
                    OnTabSelected();
                }

                #endregion


                // The rebuild runs on a background task, and each collection change is marshalled
                // to the main thread, because the collections are bound to the UI.
                await Task.Run(async () =>
                {
                    // An empty or failed top-list response skips the whole rebuild, so the
                    // existing chips stay as they were.
                    if (listTop.SuccessResponse?.Data?.Count > 0)
                    {
                       await Device.InvokeOnMainThreadAsync(() =>
                         {
                             // Clearing AllTagsList does not touch TopsList1 and TopsList2. They
                             // still hold the previous objects, and the IsSelected lookup below
                             // reads them.
                             AllTagsList?.Clear();
                         });

                        foreach (var t in listTop.SuccessResponse?.Data)
                        {
                            // Within this pass, a second entry with the same Id in the response is
                            // skipped, so each list appears only once.
                            if (AllTagsList.Any(tl => tl.Id == t.Id))
                                continue;

                           await Device.InvokeOnMainThreadAsync(() =>
                            {
                                AllTagsList.Add(new ListTop
                                {
                                    Id = t.Id,
                                    Name = t.Nombre,
                                    Data = t,
                                    IsSelected = (TopsList1?.FirstOrDefault(top => top.Id == t.Id)?.IsSelected == true) || (TopsList2?.FirstOrDefault(top => top.Id == t.Id)?.IsSelected == true)
                                });
                            });
                        }

                        #region reformat Linst topList
                        // Even positions go to column 1 and odd positions to column 2. Each item
                        // is first removed from the other column so an item whose position changed
                        // can move across. The Id check keeps an Id from appearing twice in one
                        // column.
                        int c = 0;
                        foreach (var t in AllTagsList)
                        {
                            if (c % 2 == 0)
                            {
                              await Device.InvokeOnMainThreadAsync(() =>
                                {
                                    TopsList2.Remove(t);
                                    if (!TopsList1.Any(i => i.Id == t.Id))
                                        TopsList1.Add(t);
                                });
                            }
                            else
                            {
                                await Device.InvokeOnMainThreadAsync(() =>
                                {
                                    TopsList1.Remove(t);
                                    if (!TopsList2.Any(i => i.Id == t.Id))
                                        TopsList2.Add(t);
                                });
                            }
                            ++c;
                        }


                        #endregion

                    }
                });
            }
            catch (Exception)
            {
                // On any failure, List keeps whatever was added before the exception, and the
                // status reflects whether that is empty.
                RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
            }
            // These flags are cleared after success and after an exception alike, so one failed
            // first load does not block later loads.
            _isloadingListsTops = false;
            _isFirstLoadIniData = false;
            // If LoadTopsAsync was asked to run while this method held the shared flag, that
            // request is replayed now for whatever tab is selected.
            if (_topsReloadPending)
            {
                _topsReloadPending = false;
                OnTabSelected();
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Message is derived from this status, so a change also raises Message.
        /// </summary>
        public ListStatus RecipeListStatus
        {
            get => _recipesListStatus;
            set
            {
                if (SetProperty(ref _recipesListStatus, value))
                {
                    OnPropertyChanged(nameof(Message));
                }
            }
        }

        /// <summary>
        /// MessageTops depends on this status, so a change also raises MessageTops.
        /// </summary>
        public ListStatus TopsListStatus
        {
            get => _topsListStatus;
            set
            {
                if (SetProperty(ref _topsListStatus, value))
                {
                    OnPropertyChanged(nameof(MessageTops));
                }
            }
        }

        /// <summary>
        /// Height of a two-column grid: 27 plus 202 for each row, where the row count is List.Count
        /// divided by two and rounded up. For example, 5 items give 3 rows and 27 + 606 = 633, 4
        /// items give 27 + 404 = 431, and 0 items give 27.
        /// </summary>
        public double CollHeght => 27 + 202 * (List.Count % 2 == 0 ? List.Count / 2 : (List.Count / 2) + 1);

        /// <summary>
        /// Text is shown only for Empty and Reload. Tab 4 uses the tips wording and every other tab
        /// the recipes wording. Loading and Completed return an empty string.
        /// </summary>
        public string Message
        {
            get
            {
                if (RecipeListStatus == ListStatus.Empty)
                {
                    if (TabSelected == 4)
                        return "No hay tips que mostar";
                    return "No hay recetas que mostrar";
                }

                if (RecipeListStatus == ListStatus.Reload)
                {
                    if (TabSelected == 4)
                        return "No se cargaron los tips";
                    return "No se cargaron la recetas";
                }

                return "";
            }
        }
        /// <summary>
        /// Only Empty and Reload produce text for the top-list area. Every other status returns an
        /// empty string.
        /// </summary>
        public string MessageTops
        {
            get
            {
                if (TopsListStatus == ListStatus.Empty)
                    return "No hay listas Top";

                if (TopsListStatus == ListStatus.Reload)
                    return "No se cargaron la recetas";

                return "";
            }
        }

        /// <summary>
        /// Falls back to the bundled "tab_profile_sel" image when no photo URL is stored, for
        /// example when Firebase gives no photo.
        /// </summary>
        public string ProfileImage
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_profileImage))
                    return _profileImage;

                return "tab_profile_sel";
            }
            set
            {
                SetProperty(ref _profileImage, value);
            }
        }
        public string UserName
        {
            get
            {
                return this._userName;
            }
            set
            {
                SetProperty(ref _userName, value);
            }
        }

        public bool ShowLists
        {
            get
            {
                return this._showLists;
            }
            set
            {
                SetProperty(ref _showLists, value);
            }
        }
        public bool IsLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                SetProperty(ref _isLoading, value);
            }
        }
        public string NumberFavs
        {
            get
            {
                return this._numFavs;
            }
            set
            {
                SetProperty(ref _numFavs, value);
            }
        }

        public string NumberLists
        {
            get
            {
                return this._numberLists;
            }
            set
            {
                SetProperty(ref _numberLists, value);
            }
        }
        public string NumberTips
        {
            get
            {
                return this._numberTips;
            }
            set
            {
                SetProperty(ref _numberTips, value);
            }
        }
        public bool IsloadingListsTops
        {
            get
            {
                return _isloadingListsTops;
            }
            set
            {
                SetProperty(ref _isloadingListsTops, value);
            }


        }
        public bool IsRefreshing
        {
            get
            {
                return this._isRefreshing;
            }
            set
            {
                SetProperty(ref _isRefreshing, value);
            }
        }
        /// <summary>
        /// Only when SetProperty reports a change does this update ShowLists and start the matching
        /// loader through OnTabSelected. Setting the tab it already has does nothing.
        /// </summary>
        public int TabSelected
        {
            get
            {
                return this._tabSelcted;
            }
            set
            {
                if (SetProperty(ref _tabSelcted, value))
                {
                    // The top-list chips are shown only on tab 2.
                    this.ShowLists = TabSelected == 2;
                    OnTabSelected();
                }
            }
        }
        /// <summary>
        /// True when any of the three social-login flags in AppMobileSettings is set.
        /// </summary>
        public bool IsSocialNetworkLogin =>AppMobileSettings.IsFacebookLoginIn || AppMobileSettings.IsGoogleLoginIn || AppMobileSettings.IsAppleLoginIn;
        

        public Command OnYouInfoCommand { get; }
        public Command OnConfigCommand { get; }
        public Command LoadListCommand { get; }
        public Command OnRecipeTapCommand { get; }
        public Command OnTipTapCommand { get; }
        public Command OnSelectTopList { get; }
        public Command OnDeleteTopList { get; }
        public Command ReloadCommand { get; }
        public Command TabSelectCommand { get; }
        public Command RefreshCommand { get; }
        public Command OnDeleteTipCommand { get; }
        public Command TapOnImageCommand { get; }

        #endregion

        #region Collection Events


        /// <summary>
        /// Raises PropertyChanged for AllTagsList on every add, remove or clear, so views bound to
        /// the property itself re-read it.
        /// </summary>
        private void AllTagsList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged(nameof(this.AllTagsList));
        }

        private void TopsList1_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged(nameof(this.TopsList1));
        }

        private void TopsList2_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged(nameof(this.TopsList2));
        }

        private void List_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.OnPropertyChanged(nameof(this.List));
        }

        #endregion

        #region Private Excecute


        /// <summary>
        /// Does nothing for a null item or an item without a recipe, such as a tip. Navigation
        /// exceptions are swallowed so a failed push does not crash the command.
        /// </summary>
        async void ExecuteRecipeTapCommand(ListModel listModel)
        {
            if (listModel == null || listModel?.Recipe == null)
                return;

            try
            {
                await Shell.Current.Navigation.PushAsync(new RecipeDetailsPage(listModel.Recipe));

            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same as the recipe tap, but opens the tip detail page and ignores items whose Tip is
        /// null.
        /// </summary>
        async void ExecuteTipTapCommand(ListModel listModel)
        {
            if (listModel == null || listModel?.Tip == null)
                return;
            try
            {
                await Shell.Current.Navigation.PushAsync(new TipDetailsPage(listModel.Tip));

            }
            catch (Exception) { }

        }

        /// <summary>
        /// Deletes a top list after the user confirms. The list is removed locally and the counter
        /// updated before the server call. If the call fails, the list is added back at the end of
        /// AllTagsList. Afterwards both columns and List are rebuilt from scratch, and only
        /// selected lists contribute recipes.
        /// </summary>
        async void ExecuteDeleteTopListCommand(ListTop listTop)
        {
            try
            {
                var del = await Shell.Current.DisplayAlert("Quitar Lista Top", "Seguro que quieres eliminar la lista", "Ok", "Cancelar");
                if (del)
                {
                    // The connection is checked only after the user confirms, so cancelling never
                    // shows the no-internet alert.
                    if (!App.IsInternetAvailable)
                    {
                        await AlertManager.NoInternetAlertAsync(false);
                        return;
                    }

                    AllTagsList.Remove(listTop);
                    NumberLists = LanbeLia.Helpers.AppMobileSettings.UserMyTopList = $"{AllTagsList?.Count ?? 0}";

                    var res = await SessionManager.Instance.EliminarListaTop(listTop.Id);
                    // A failed delete puts the same object back, so its selection state is kept,
                    // but it now sits last in the order.
                    if (!res.IsSuccess)
                        AllTagsList.Add(listTop);

                    NumberLists = $"{AllTagsList?.Count ?? 0}";

                    #region Re Distribute


                    // Both columns and List are cleared and refilled in one pass. For example, if
                    // the second of three lists was removed, the remaining two go to TopsList1 and
                    // TopsList2, one each.
                    var topsCounter = 0;
                    var recipesCounter = 0;

                    TopsList1?.Clear();
                    TopsList2?.Clear();
                    List?.Clear();

                    foreach (var t in AllTagsList)
                    {
                        if (topsCounter % 2 == 0)
                            TopsList1.Add(t);
                        else
                            TopsList2.Add(t);

                        ++topsCounter;

                        // Recipes come only from lists whose chip is selected. If nothing is
                        // selected, List ends empty and the status becomes Empty.
                        if (t.IsSelected)
                        {
                            foreach (var r in t.Data.Favoritos)
                            {
                                if (recipesCounter % 2 == 0)
                                {
                                    List.Add(new ListModel
                                    {
                                        IsRecipe = true,
                                        Recipe = Recipe.FromRecipeModel(r, new Thickness(16, 7, 8, 7))
                                    });
                                }
                                else
                                {
                                    List.Add(new ListModel
                                    {
                                        IsRecipe = true,
                                        Recipe = Recipe.FromRecipeModel(r, new Thickness(8, 7, 16, 7))
                                    });
                                }

                                ++recipesCounter;
                            }
                        }
                    }
                    #endregion

                    // The first row gets the same top padding of 14 used by the other loaders.
                    if (List?.Count > 0)
                        List[0].Recipe.Padding = new Thickness(List[0].Recipe.Padding.Left, 14, List[0].Recipe.Padding.Right, List[0].Recipe.Padding.Bottom);
                    if (List?.Count > 1)
                        List[1].Recipe.Padding = new Thickness(List[1].Recipe.Padding.Left, 14, List[1].Recipe.Padding.Right, List[1].Recipe.Padding.Bottom);

                    NumberLists = LanbeLia.Helpers.AppMobileSettings.UserMyTopList = $"{AllTagsList?.Count ?? 0}";
                    RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;

                }
            }
            catch (Exception)
            {
                // Exceptions from the dialog, the network call or the rebuild are swallowed, and
                // the status is derived from whatever List holds.
                RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
            }
        }
        /// <summary>
        /// Only flips the chip and marks the selection as changed. List is rebuilt later, when
        /// LoadListCommand runs.
        /// </summary>
        void ExecuteSelectTopListCommand(ListTop t)
        {
            t.IsSelected = !t.IsSelected;
            _topSelectedHasChanged = true;

        }
        /// <summary>
        /// Rebuilds List from the cached top-list data without a network call, and only if a
        /// selection changed since the last rebuild.
        /// </summary>
        void ExecuteLoadListCommand(object obj)
        {
            if (_topSelectedHasChanged)
            {
                _topSelectedHasChanged = false;
                try
                {
                    RecipeListStatus = ListStatus.Loading;

                    List?.Clear();
                    // With no chip selected, every list's recipes are shown rather than none.
                    var addAll = !AllTagsList.Any(t => t.IsSelected);
                    foreach (var t in AllTagsList)
                    {
                        if (addAll || t.IsSelected)
                        {


                            // The left/right index starts from zero again for each top list
                            // included.
                            var i = 0;
                            foreach (var r in t.Data.Favoritos)
                            {
                                if (i % 2 == 0)
                                {
                                    List.Add(new ListModel
                                    {
                                        IsRecipe = true,
                                        Recipe = Recipe.FromRecipeModel(r, new Thickness(16, 7, 8, 7))
                                    });
                                }
                                else
                                {
                                    List.Add(new ListModel
                                    {
                                        IsRecipe = true,
                                        Recipe = Recipe.FromRecipeModel(r, new Thickness(8, 7, 16, 7))
                                    });
                                }
                                ++i;
                            }
                        }

                    }
                    if (List?.Count > 0)
                        List[0].Recipe.Padding = new Thickness(List[0].Recipe.Padding.Left, 14, List[0].Recipe.Padding.Right, List[0].Recipe.Padding.Bottom);
                    if (List?.Count > 1)
                        List[1].Recipe.Padding = new Thickness(List[1].Recipe.Padding.Left, 14, List[1].Recipe.Padding.Right, List[1].Recipe.Padding.Bottom);
                    RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;

                }
                catch (Exception)
                {
                    RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
                }
            }
        }
 

        /// <summary>
        /// Reruns the loader for the current tab, for example after a Reload status was shown.
        /// </summary>
        void ExecuteReloadCommand(object obj)
        {
           OnTabSelected();
        }
        async void ExecuteRefreshCommand(object obj)
        {
            IsRefreshing = true;
            OnTabSelected();
            IsRefreshing = false;
        }
        /// <summary>
        /// Removes a tip from favourites on the server. On success the item leaves List and the tip
        /// counter is set from List.Count, which holds only tips while tab 4 is showing. A failed
        /// call shows an alert, and exceptions are swallowed.
        /// </summary>
        async void ExecuteDeleteTipFavCommand(ListModel listModel)
        {
            try
            {
                // A null item or a missing tip passes a null favourite id to RemoveTipFavs.
                var responseClick = await SessionManager.Instance.RemoveTipFavs(listModel?.Tip?.IdFavorite);

                if(responseClick.IsSuccess)
                {
                    List.Remove(listModel);
                    NumberTips = LanbeLia.Helpers.AppMobileSettings.UserMyTips = $"{List?.Count ?? 0}";
                }
                else
                {
                    await AlertManager.ShowAlert(
                     "Eliminar tip",
                     "Lo sentimos no se pudo eliminar el tip, por favor intentelo más tarde.",
                     "Ok",
                     AlertManager.AlertType.Standard);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Appends nine fixed entries to AllTagsList with Ids "1" to "9". Odd Ids get 0 left and 10
        /// right, and even Ids get 10 left and 0 right. The lists counter is then set from the size
        /// of AllTagsList.
        /// </summary>
        void LoadMockLostTops()
        {
            AllTagsList.Add(new ListTop
            {
                Id = "1",
                Name = "primera",
                Padding = new Thickness(0, 2.5, 10, 2.5),
                IsSelected = false,
            });
            AllTagsList.Add(new ListTop
            {
                Id = "2",
                Name = "Segunda",
                Padding = new Thickness(10, 2.5, 0, 2.5),
                IsSelected = false,
            });
            AllTagsList.Add(new ListTop
            {
                Id = "3",
                Name = "Tercera",
                Padding = new Thickness(0, 2.5, 10, 2.5),
                IsSelected = false,
            });
            AllTagsList.Add(new ListTop
            {
                Id = "4",
                Name = "Cuarta",
                Padding = new Thickness(10, 2.5, 0, 2.5),
                IsSelected = false,
            });
            AllTagsList.Add(new ListTop
            {
                Id = "5",
                Name = "Quinta",
                Padding = new Thickness(0, 2.5, 10, 2.5),
                IsSelected = false,
            });
            AllTagsList.Add(new ListTop
            {
                Id = "6",
                Name = "Sexta",
                Padding = new Thickness(10, 2.5, 0, 2.5),
                IsSelected = false,
            }); AllTagsList.Add(new ListTop
            {
                Id = "7",
                Name = "Septima",
                Padding = new Thickness(0, 2.5, 10, 2.5),
                IsSelected = false,
            }); AllTagsList.Add(new ListTop
            {
                Id = "8",
                Name = "Octava",
                Padding = new Thickness(10, 2.5, 0, 2.5),
                IsSelected = false,
            }); AllTagsList.Add(new ListTop
            {
                Id = "9",
                Name = "Novena",
                Padding = new Thickness(0, 2.5, 10, 2.5),
                IsSelected = false,
            });
            NumberLists = LanbeLia.Helpers.AppMobileSettings.UserMyTopList = $"{AllTagsList?.Count ?? 0}";
        }

        /// <summary>
        /// Opens the settings page with the two boolean arguments shown.
        /// </summary>
        async void ExecuteConfigCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new SettingsPage(false,true));
        }

        /// <summary>
        /// Opens the profile page on the Shell navigation stack.
        /// </summary>
        async void ExecuteYourInfoCommand(object obj)
        {
            await Shell.Current.Navigation.PushAsync(new ProfilePage());
        }

        /// <summary>
        /// The tab number arrives as a string. "3" selects tab 3, while a value such as "abc"
        /// assigns the previous tab again, which changes nothing and triggers no load.
        /// </summary>
        void ExecuteTabSelectCommand(string opt)
        {
            _preTabSelcted = TabSelected;
            if (int.TryParse(opt, out int res))
                TabSelected = res;
            else
                TabSelected = _preTabSelcted;
        }

        /// <summary>
        /// Fire-and-forget. The caller returns as soon as the task is queued. The status is set to
        /// Loading on the main thread, then the tab is read and its loader awaited. A tab outside 1
        /// to 4 leaves the status at Loading.
        /// </summary>
        void OnTabSelected()
        {
            _ = Task.Run(async () =>
            {

                await Device.InvokeOnMainThreadAsync(() =>
                {
                    RecipeListStatus = ListStatus.Loading;
                });

                // TabSelected is read after the Loading update, so a tab change made in between
                // decides which loader runs.
                switch (TabSelected)
                {
                    case 1:
                        await LoadForYouAsync();
                        break;
                    case 2:
                        await LoadTopsAsync();
                        break;
                    case 3:
                        await LoadAllFavsAsync();
                        break;
                    case 4:
                        await LoadAllTipsFavsAsync();
                        break;
                    default:
                        break;
                }
            });
        }

        #endregion

        #region Tasks Methods


        /// <summary>
        /// Copies the cached values from AppMobileSettings into the bound properties first, so the
        /// last known name, photo and counters appear at once. It then refreshes the photo from
        /// Firebase and starts an asynchronous user lookup whose result arrives in
        /// GetUserInfoCompleted.
        /// </summary>
        void LoadUserDataAsync()
        {
            UserName = AppMobileSettings.UserName;
            ProfileImage = AppMobileSettings.UserPictureUrl;
            NumberFavs = AppMobileSettings.UserMyfavs;
            NumberLists = AppMobileSettings.UserMyTopList;
            NumberTips = AppMobileSettings.UserMyTips;

            // The guard covers only the synchronous part below, because the Firebase lookup
            // reports back through a callback.
            if (_loadingData)
                return;

            _loadingData = true;
            try
            {
                // Selects tab 1 only before the first LoadInitDataAsync completes. Later calls
                // keep the tab the user chose.
                if (_isFirstLoadIniData)
                    TabSelected = 1;

                // The Firebase photo URL replaces the cached one in both the property and the
                // setting. A null or blank URL makes ProfileImage fall back to the default image.
                string userPhotoUrl = ProfileImage = AppMobileSettings.UserPictureUrl = AuthFirebaseManager.Instance?.CurrentUserPhotoUrl;

                // GetUserInfoCompleted is passed as the callback and runs when the lookup
                // finishes. Exceptions thrown synchronously by this call are swallowed.
                AuthFirebaseManager.GerUserInfoAsync(AppMobileSettings.UserId, GetUserInfoCompleted);

            }
            catch (Exception) { }

            _loadingData = false;
        }

        /// <summary>
        /// Picks the first non-blank value in this order: the trimmed profile name, the Firebase
        /// display name, the email, the phone number, and finally a label for the social-login
        /// provider. If all are blank and no provider flag is set, the blank value is stored as is.
        /// </summary>
        void GetUserInfoCompleted(CaldeNoFirebaseUser user)
        {
            var userName = user?.Name?.Trim();

            if (string.IsNullOrWhiteSpace(userName))
            {
                userName = AuthFirebaseManager.Instance?.CurrentUserDisplayname;
                if (string.IsNullOrWhiteSpace(userName))
                {
                    userName = AuthFirebaseManager.Instance?.CurrentUserEmail;
                    if (string.IsNullOrWhiteSpace(userName))
                    {
                        userName = AuthFirebaseManager.Instance?.CurrentUserPhonenumber;
                        if (string.IsNullOrWhiteSpace(userName))
                        {
                            if (AppMobileSettings.IsFacebookLoginIn)
                                userName = "Facebook user";
                            else if (AppMobileSettings.IsGoogleLoginIn)
                                userName = "Google user";
                            else if (AppMobileSettings.IsAppleLoginIn)
                                userName = "Apple user";
                        }
                    }
                }
            }
            // Writes the chosen name to both the setting and the property, so the next
            // LoadUserDataAsync shows it from the cache.
            AppMobileSettings.UserName = UserName = userName;

        }

        /// <summary>
        /// Refreshes the top lists from the server, merging them into the existing chips instead of
        /// replacing them. It then fills List with recipes from the selected lists, or from all
        /// lists when none is selected.
        /// </summary>
        async Task LoadTopsAsync()
        {

            if (!App.IsInternetAvailable)
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    TopsListStatus = ListStatus.Reload;
                });

                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await AlertManager.NoInternetAlertAsync(false);
                });
                return;
            }

            // If LoadInitDataAsync or another LoadTopsAsync holds the shared flag, the request is
            // marked pending. LoadInitDataAsync replays it when it finishes.
            if (_isloadingListsTops)
            {
                _topsReloadPending = true;
                return;
            }

            _isloadingListsTops = true;

            // The top-list area shows Loading only when there are no chips yet. Otherwise the
            // existing chips stay visible during the refresh.
            if (AllTagsList?.Count <= 0)
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    TopsListStatus = ListStatus.Loading;
                });
            }

            await Device.InvokeOnMainThreadAsync(() =>
            {
                RecipeListStatus = ListStatus.Loading;
            });


            try
            {
                await Device.InvokeOnMainThreadAsync(() =>
                 {
                     List?.Clear();
                 });

                var response = await SessionManager.Instance.ListasTop();

                if (response.IsSuccess && response.SuccessResponse?.Data?.Count > 0)
                {
                    foreach (var t in response.SuccessResponse?.Data)
                    {
                        // An Id already in AllTagsList keeps its ListTop object and selection, and
                        // only its Data is replaced with the new server copy.
                        if (AllTagsList.Any(tl => tl.Id == t.Id))
                        {
                            AllTagsList.FirstOrDefault(tl => tl.Id == t.Id).Data = t;
                            continue;
                        }

                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            AllTagsList.Add(new ListTop
                            {
                                Id = t.Id,
                                Name = t.Nombre,
                                Data = t,
                                IsSelected = TopsList1?.FirstOrDefault(top => top.Id == t.Id)?.IsSelected == true || TopsList2?.FirstOrDefault(top => top.Id == t.Id)?.IsSelected == true
                            });
                        });
                    }

                    int counterLinstTop = 0;
                    int counterRecipes = 0;

                    // Removes chips whose Id is no longer in the response, and moves the index
                    // forward only when an item is kept. For example, with Ids [a, b, c] and a
                    // response of [a, c]: a is kept, b is removed so c moves to index 1, c is
                    // kept, and the loop stops.
                    for (var i = 0; i < AllTagsList.Count;)
                    {
                        if (response.SuccessResponse.Data.Any(t => t.Id == AllTagsList[i].Id) == false)
                            await Device.InvokeOnMainThreadAsync(() =>
                            {
                                AllTagsList.Remove(AllTagsList[i]);
                            });
                        else
                            i++;
                    }

                    // Computed after the merge and removal. If no remaining list is selected,
                    // every list's recipes are shown.
                    var addAll = !AllTagsList.Any(t => t.IsSelected);
                    foreach (var t in AllTagsList)
                    {
                        if (counterLinstTop % 2 == 0)
                        {
                            await Device.InvokeOnMainThreadAsync(() =>
                            {
                                TopsList2.Remove(t);
                                if (!TopsList1.Any(i => i.Id == t.Id))
                                    TopsList1.Add(t);
                            });
                        }
                        else
                        {
                            await Device.InvokeOnMainThreadAsync(() =>
                            {
                                TopsList1.Remove(t);
                                if (!TopsList2.Any(i => i.Id == t.Id))
                                    TopsList2.Add(t);
                            });

                        }

                        // The column counter advances for every list. The recipe counter below
                        // advances only for recipes actually added, so the left/right alternation
                        // runs on across lists.
                        ++counterLinstTop;

                        if (t.IsSelected || addAll)
                        {
                            foreach (var r in t.Data.Favoritos)
                            {
                                if (counterRecipes % 2 == 0)
                                {
                                    await Device.InvokeOnMainThreadAsync(() =>
                                    {
                                        List.Add(new ListModel
                                        {
                                            IsRecipe = true,
                                            Recipe = Recipe.FromRecipeModel(r, new Thickness(16, 7, 8, 7))
                                        });
                                    });
                                }
                                else
                                {
                                    await Device.InvokeOnMainThreadAsync(() =>
                                    {
                                        List.Add(new ListModel
                                        {
                                            IsRecipe = true,
                                            Recipe = Recipe.FromRecipeModel(r, new Thickness(8, 7, 16, 7))
                                        });
                                    });
                                }

                                ++counterRecipes;
                            }
                        }
                    }

                    if (List?.Count > 0)
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            List[0].Recipe.Padding = new Thickness(List[0].Recipe.Padding.Left, 14, List[0].Recipe.Padding.Right, List[0].Recipe.Padding.Bottom);
                        });
                    if (List?.Count > 1)
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            List[1].Recipe.Padding = new Thickness(List[1].Recipe.Padding.Left, 14, List[1].Recipe.Padding.Right, List[1].Recipe.Padding.Bottom);
                        });
                }

                // When the response was empty or failed, the merge block is skipped. AllTagsList
                // keeps its old contents, List stays empty, and the counters and statuses are
                // still set here.
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    NumberLists = LanbeLia.Helpers.AppMobileSettings.UserMyTopList = $"{AllTagsList?.Count ?? 0}";
                    TopsListStatus = TopsList1.Count > 0 || TopsList2.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
                    RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
                });


            }
            catch (Exception)
            {
                await Device.InvokeOnMainThreadAsync(() =>
                  {
                      TopsListStatus = TopsList1.Count > 0 || TopsList2.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
                      RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
                  });
            }
            // Both flags are cleared after success and after an exception, so a later tab switch
            // can load the top lists again.
            _isloadingListsTops = false;
            _isFirstListsTops = false;
        }
        /// <summary>
        /// Fills List with the ParaTi recipes for tab 1, using its own busy flag so it can run
        /// alongside the top-list loads.
        /// </summary>
        async Task LoadForYouAsync()
        {
            if (!App.IsInternetAvailable)
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    RecipeListStatus = ListStatus.Reload;
                });

                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    await AlertManager.NoInternetAlertAsync(false);
                });
                return;
            }

            if (_isLoadingForYou)
                return;

            _isLoadingForYou = true;

            await Device.InvokeOnMainThreadAsync(() =>
            {
                RecipeListStatus = ListStatus.Loading;
            });

            try
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    List?.Clear();
                });

                var response = await SessionManager.Instance.ParaTi();
                if (response.IsSuccess && response.SuccessResponse?.Data?.Count > 0)
                {
                    var i = 0;
                    foreach (var r in response.SuccessResponse.Data)
                    {
                        // Each add is marshalled to the main thread and awaited. Because i is
                        // incremented only after the add completes, the lambda reads the index for
                        // this recipe.
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            if (i % 2 == 0)
                            {
                                List.Add(new ListModel
                                {
                                    IsRecipe = true,
                                    Recipe = Recipe.FromRecipeModel(r, new Thickness(16, 7, 8, 7))
                                });
                            }
                            else
                            {
                                List.Add(new ListModel
                                {
                                    IsRecipe = true,
                                    Recipe = Recipe.FromRecipeModel(r, new Thickness(8, 7, 16, 7))
                                });
                            }
                        });

                        ++i;
                    }

                    if (List?.Count > 0)
                       await Device.InvokeOnMainThreadAsync(() =>
                        {
                            List[0].Recipe.Padding = new Thickness(List[0].Recipe.Padding.Left, 14, List[0].Recipe.Padding.Right, List[0].Recipe.Padding.Bottom);
                        });
                    if (List?.Count > 1)
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            List[1].Recipe.Padding = new Thickness(List[1].Recipe.Padding.Left, 14, List[1].Recipe.Padding.Right, List[1].Recipe.Padding.Bottom);
                        });
                }

          
            

                await Device.InvokeOnMainThreadAsync(() =>
                {
                    RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
                });
            }
            catch (Exception)
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    // Here an exception with nothing loaded shows Reload, the failed-load message,
                    // where the other loaders show Empty.
                    RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Reload;
                });
            }
            _isLoadingForYou = false;
        }


        /// <summary>
        /// Fills List with the user's favourite recipes for tab 3. Its busy flag is
        /// _isLoadingTopRecipes.
        /// </summary>
        async Task LoadAllFavsAsync()
        {
            if (!App.IsInternetAvailable)
            {

                await Device.InvokeOnMainThreadAsync(() =>
                {
                    RecipeListStatus = ListStatus.Reload;
                });

                await AlertManager.NoInternetAlertAsync(false);
                return;
            }

            if (_isLoadingTopRecipes)
                return;

            _isLoadingTopRecipes = true;

            await Device.InvokeOnMainThreadAsync(() =>
            {
                RecipeListStatus = ListStatus.Loading;
            });

            try
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    List?.Clear();
                });

                // A failed or empty response adds nothing, and the status below ends as Empty.
                var response = await SessionManager.Instance.Favoritos();
                if (response.IsSuccess && response.SuccessResponse?.Data?.Count > 0)
                {
                    var i = 0;
                    foreach (var r in response.SuccessResponse?.Data)
                    {
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            if (i % 2 == 0)
                            {
                                List.Add(new ListModel
                                {
                                    IsRecipe = true,
                                    Recipe = Recipe.FromRecipeModel(r, new Thickness(16, 7, 8, 7))
                                });
                            }
                            else
                            {
                                List.Add(new ListModel
                                {
                                    IsRecipe = true,
                                    Recipe = Recipe.FromRecipeModel(r, new Thickness(8, 7, 16, 7))
                                });
                            }
                        });

                        ++i;
                    }

                    if (List?.Count > 0)
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            List[0].Recipe.Padding = new Thickness(List[0].Recipe.Padding.Left, 14, List[0].Recipe.Padding.Right, List[0].Recipe.Padding.Bottom);
                        });
                    if (List?.Count > 1)
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            List[1].Recipe.Padding = new Thickness(List[1].Recipe.Padding.Left, 14, List[1].Recipe.Padding.Right, List[1].Recipe.Padding.Bottom);
                        });




                }

                await Device.InvokeOnMainThreadAsync(() =>
                {
                    RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
                });
            }
            catch (Exception)
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
                });
            }
            _isLoadingTopRecipes = false;
        }

        /// <summary>
        /// Fills List with the user's favourite tips for tab 4. Items are built from each response
        /// entry's Tip with IsRecipe false, so the view and the recipe tap command treat them as
        /// tips.
        /// </summary>
        async Task LoadAllTipsFavsAsync()
        {
            if (!App.IsInternetAvailable)
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    RecipeListStatus = ListStatus.Reload;
                });

                await AlertManager.NoInternetAlertAsync(false);
                return;
            }

            if (_isLoadingTipsFavs)
                return;

            _isLoadingTipsFavs = true;

            await Device.InvokeOnMainThreadAsync(() =>
            {
                RecipeListStatus = ListStatus.Loading;
            });

            try
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    List?.Clear();
                });

                var response = await SessionManager.Instance.TipsFavs();
                if (response.IsSuccess && response.SuccessResponse?.Data?.Count > 0)
                {
                    var i = 0;
                    foreach (var r in response.SuccessResponse?.Data)
                    {
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            // Tips alternate a 5-point margin on the left for even indexes and on
                            // the right for odd ones. The first row's top spacing is set on
                            // Margin, not Padding.
                            if (i % 2 == 0)
                            {
                                List.Add(new ListModel
                                {
                                    IsRecipe = false,
                                    Tip = Tip.FromTipModel(r.Tip, new Thickness(5, 0, 0, 0))
                                });
                            }
                            else
                            {
                                List.Add(new ListModel
                                {
                                    IsRecipe = false,
                                    Tip = Tip.FromTipModel(r.Tip, new Thickness(0, 0, 5, 0))
                                });
                            }
                        });
                        ++i;
                    }
                    if (List?.Count > 0)
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            List[0].Tip.Margin = new Thickness(List[0].Tip.Margin.Left, 14, List[0].Tip.Margin.Right, List[0].Tip.Margin.Bottom);
                        });
                    if (List?.Count > 1)
                        await Device.InvokeOnMainThreadAsync(() =>
                        {
                            List[1].Tip.Margin = new Thickness(List[1].Tip.Margin.Left, 14, List[1].Tip.Margin.Right, List[1].Tip.Margin.Bottom);
                        });

                }

                await Device.InvokeOnMainThreadAsync(() =>
                {
                    RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
                });
            }
            catch (Exception)
            {
                await Device.InvokeOnMainThreadAsync(() =>
                {
                    RecipeListStatus = List?.Count > 0 ? ListStatus.Completed : ListStatus.Empty;
                });
            }
            _isLoadingTipsFavs = false;
        }
        #endregion

        #region Local methods

        /// <summary>
        /// Removing before adding makes this idempotent. Running it once or many times leaves one
        /// handler per collection.
        /// </summary>
        void InitCollections()
        {
            this.AllTagsList.CollectionChanged -= this.AllTagsList_CollectionChanged;
            this.AllTagsList.CollectionChanged += this.AllTagsList_CollectionChanged;

            this.TopsList1.CollectionChanged -= this.TopsList1_CollectionChanged;
            this.TopsList1.CollectionChanged += this.TopsList1_CollectionChanged;

            this.TopsList2.CollectionChanged -= this.TopsList2_CollectionChanged;
            this.TopsList2.CollectionChanged += this.TopsList2_CollectionChanged;

            this.List.CollectionChanged -= this.List_CollectionChanged;
            this.List.CollectionChanged += this.List_CollectionChanged;
        }
        void RemoveCollections()
        {
            this.AllTagsList.CollectionChanged -= this.AllTagsList_CollectionChanged;
            this.TopsList1.CollectionChanged -= this.TopsList1_CollectionChanged;
            this.TopsList2.CollectionChanged -= this.TopsList2_CollectionChanged;
            this.List.CollectionChanged -= this.List_CollectionChanged;
        }



        /// <summary>
        /// Toggles a recipe's favourite state on the server. Any earlier cancellation source on the
        /// recipe is cancelled and disposed, and a new one is created. Removing a favourite takes
        /// the item out of List. In both directions the favourites are fetched again to set the
        /// counter. Every exception is swallowed.
        /// </summary>
        public async void ExecuteFavoriteCommand(ListModel listModel)
        {
            try
            {
                if (listModel != null)
                {
                    if (listModel.Recipe != null)
                    {
                        var recipe = listModel.Recipe;

                        if (recipe.FavCancellationTokenSource != null)
                        {
                            recipe.FavCancellationTokenSource.Cancel();
                            FFImageLoading.ObjectExtensions.TryDispose(recipe.FavCancellationTokenSource);
                            recipe.FavCancellationTokenSource = null;
                        }

                        recipe.FavCancellationTokenSource = new System.Threading.CancellationTokenSource();

                        if (recipe.IsFavorite)
                        {
                            // FavoriteId is cleared before the request and restored only if the
                            // server call fails, so the recipe shows as not favourite while the
                            // request runs.
                            var favId = recipe.FavoriteId;
                            recipe.FavoriteId = "";
                            var responseClick = await SessionManager.Instance.EliminarFav(favId, default(System.Threading.CancellationToken));
                            if (responseClick.IsSuccess)
                            {
                                recipe.FavoriteId = "";

							
									// The item leaves List on whichever tab is showing. The
									// counter is first set from the remaining List.Count and then
									// overwritten by the total from the refetched favourites.
									List.Remove(listModel);
                                NumberFavs = LanbeLia.Helpers.AppMobileSettings.UserMyfavs = $"{List?.Count ?? 0}";
                                
                                try
                                {
                                    var response = await SessionManager.Instance.Favoritos();
                                    App.UpdateFavs(response);

                                    NumberFavs = LanbeLia.Helpers.AppMobileSettings.UserMyfavs = $"{response.SuccessResponse?.Data?.Count ?? 0}";
                                }
                                catch { }
                            }
                            else
                                recipe.FavoriteId = favId;
                        }
                        else
                        {
                            // "-1" marks the add as pending until the server returns the new
                            // favourite's Id. A failed add clears it back to empty.
                            recipe.FavoriteId = "-1";
                            var responseClick = await SessionManager.Instance.AgregarFav(recipe.Id, default(System.Threading.CancellationToken));

                            if (responseClick.IsSuccess)
                            {
                                recipe.FavoriteId = responseClick.SuccessResponse?.Data?.Id;

                                try
                                {
                                    var response = await SessionManager.Instance.Favoritos();
                                    App.UpdateFavs(response);

                                    NumberFavs = LanbeLia.Helpers.AppMobileSettings.UserMyfavs = $"{response.SuccessResponse?.Data?.Count ?? 0}";
                                }
                                catch { }
                            }
                            else
                            {
                                recipe.FavoriteId = "";
                            }
                        }

                        // The cancellation source created above is disposed and detached once the
                        // request path has finished.
                        FFImageLoading.ObjectExtensions.TryDispose(recipe.FavCancellationTokenSource);
                        recipe.FavCancellationTokenSource = null;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Counts taps that come less than one second after the previous tap, and any slower tap
        /// resets the count to 0. From the seventh counted tap a toast shows the count. Once the
        /// count reaches 9 it never resets, and every further tap sends a local geofence
        /// notification with region Id "3" and shows a confirmation toast.
        /// </summary>
        async void ExecuteTapOnImageCommand(object obj)
        {
            if (developCounter < 9)
            {
                // The previous tap time moves into lastTaptime before now is updated. The first
                // tap is compared with the time now was initialised when the class was first used.
                lastTaptime = now;
                now = DateTime.Now;
                if (now - lastTaptime < TimeSpan.FromSeconds(1))
                {
                    lastTaptime = now;
                    developCounter++;
                    if (developCounter > 6)
                    {
                        Acr.UserDialogs.UserDialogs.Instance.Toast($"Enable develop mode, intent number {developCounter}");
                    }
                }
                else
                    developCounter = 0;
            }
            else
            {
                LocalNotification.Instance.ShowGeofenceNotification(new GeofenceResult
                {
                    RegionId = "3",
                    Transition = GeofenceTransition.Entered
                });

                Acr.UserDialogs.UserDialogs.Instance.Toast($"Se envio una prueba de notificacion local de geofence pesto");

            }
        }
        #endregion
    }
}
