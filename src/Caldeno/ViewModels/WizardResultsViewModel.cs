/*
 * A view model that shows a paged list of recipes, either suggested from the answers passed in
 * from a wizard or, when no answers were given, from the general recipe listing. The constructor,
 * OnAppearing, pull-to-refresh, the reload command and the remaining-items command all reset or
 * advance the page counter and then go through LoadDataAsync. LoadDataAsync refreshes favourites,
 * fetches one page, appends it to Recipes with alternating paddings, and sets EmptyStatus and the
 * loading flags. The _isLoadingData flag stops two loads from running at once.
 */
using Caldeno.Helpers;
using Caldeno.Models;
using Caldeno.Models.Api;
using Caldeno.Views.Navigation;
using LanbeLia.Models;
using LanbeLia.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caldeno.ViewModels
{
    public class WizardResultsViewModel : BaseViewModel
    {
        private bool _showLoadingMore;
        private bool _isLoadingData;
        private bool _isLoading;
        private bool _isRefreshing;
        /// <summary>
        /// Set only while a next-page load runs, so a second threshold event that arrives during
        /// that load is dropped.
        /// </summary>
        private bool _loadingRemainData;
        private bool _isNotInternet;
        /// <summary>
        /// One-based page number sent with each request; the first page replaces the list and later
        /// pages append to it.
        /// </summary>
        private int _currentPage = 1;
        /// <summary>
        /// Bound as the list's remaining-items threshold; it is set to -1 once a page comes back
        /// empty, which in Xamarin.Forms stops further threshold events until a refresh sets it
        /// back to 1.
        /// </summary>
        private int _remainingItemsThreshold = 1;

        /// <summary>
        /// Cleared at the end of each LoadDataAsync, so OnAppearing reloads only after the first
        /// load has finished.
        /// </summary>
        private bool _isFirstLoad = true;

        public ObservableCollection<WizardItemModel> WizardItems { get; } = new ObservableCollection<WizardItemModel>();
        public ObservableCollection<Recipe> Recipes { get; } = new ObservableCollection<Recipe>();

        /// <summary>
        /// Wizard answers may be null or empty, and then the general recipe listing is loaded
        /// instead of suggestions.
        /// </summary>
        public WizardResultsViewModel(List<WizardItemModel> wizardItemsList, Action onRestart)
        {
            WizardItems.CollectionChanged += Items_CollectionChanged;
            Recipes.CollectionChanged += Recipes_CollectionChanged;

            OnWizardRestartCommand = new Command(ExecuteWizardRestartCommand);
            OnRecipeTapCommand = new Command<Recipe>(ExecuteRecipeTapCommand);
            RemainingItemsThresholdReachedCommand = new Command(ExecuteRemainingItemsThresholdReachedCommand);
            RefreshCommand = new Command(ExecuteRefreshCommand);
            ReloadCommand = new Command(ExecuteReloadCommand);

            OnRestart = onRestart;
            _options = "";
            IsLoading = true;
            EmptyStatus = ListStatus.Loading;
            // ToList makes a copy, so later changes to the caller's list do not change which
            // options are sent.
            _wizardItemsList = wizardItemsList != null ? wizardItemsList.ToList() : null;

            // Not awaited, so the constructor returns before the first page has arrived.
            LoadDataAsync();
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();
            // Skipped while a load is running and before the first load ends; otherwise the list
            // is reloaded from page one each time the page appears.
            if (!_isLoadingData && !_isFirstLoad)
            {
                _currentPage = 1;
                RemainingItemsThreshold = 1;
                IsNotIntenet = false;
                IsLoading = true;
                EmptyStatus = ListStatus.Loading;
                await LoadDataAsync();
            }
        }

        /// <summary>
        /// True only when no loading, refreshing or offline state is shown and Recipes is empty.
        /// </summary>
        public bool ShowEmptyMessage => !IsRefreshing && !ShowLoadingMore && !IsLoading && !IsNotIntenet && !(Recipes?.Count > 0);

        List<WizardItemModel> _wizardItemsList = new List<WizardItemModel>();
        /// <summary>
        /// Comma-joined wizard item names, built once on the first load and reused for every later
        /// page.
        /// </summary>
        string _options = "";
        public Action OnRestart { get; set; }
        public Command OnWizardRestartCommand { get; }
        public Command OnRecipeTapCommand { get; }
        public Command RemainingItemsThresholdReachedCommand { get; }
        public Command RefreshCommand { get; }
        public Command ReloadCommand { get; }

        ListStatus _emptyStatus = ListStatus.Loading;
        public ListStatus EmptyStatus
        {
            get { return _emptyStatus; }
            set { SetProperty(ref _emptyStatus, value); }
        }

        public int RemainingItemsThreshold
        {
            get { return _remainingItemsThreshold; }
            set { SetProperty(ref _remainingItemsThreshold, value); }
        }

        public bool ShowLoadingMore
        {
            get { return _showLoadingMore; }
            // Raises a change for EmptyStatus rather than ShowEmptyMessage.
            set { if (SetProperty(ref _showLoadingMore, value)) OnPropertyChanged(nameof(EmptyStatus)); }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { if (SetProperty(ref _isRefreshing, value)) OnPropertyChanged(nameof(ShowEmptyMessage)); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { if (SetProperty(ref _isLoading, value)) OnPropertyChanged(nameof(ShowEmptyMessage)); }
        }

        public bool IsNotIntenet
        {
            get { return _isNotInternet; }
            set { if (SetProperty(ref _isNotInternet, value)) OnPropertyChanged(nameof(ShowEmptyMessage)); }
        }

        private void Recipes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Recipes));
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(WizardItems));
        }

        async void ExecuteWizardRestartCommand(object obj)
        {
            await Shell.Current.Navigation.PopAsync(true);
        }


        async void ExecuteRecipeTapCommand(Recipe r)
        {
            if (r is null)
                return;

            try
            {
                await Shell.Current.Navigation.PushAsync(new RecipeDetailsPage(r));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Loads the next page when the list nears its end.
        /// </summary>
        async void ExecuteRemainingItemsThresholdReachedCommand(object obj)
        {
            if (_loadingRemainData)
                return;

            _loadingRemainData = true;
            ShowLoadingMore = true;

            EmptyStatus = ListStatus.None;

            // Advanced before loading. If no items were added, the page number is rolled back.
            var countBefore = Recipes.Count;
            _currentPage++;

            await LoadDataAsync();

            // With 20 recipes shown and page 2 returning nothing, the count stays at 20 and the
            // page goes back to 1, so the next event asks for page 2 again.
            if (Recipes.Count == countBefore && _currentPage > 1)
                _currentPage--;

            ShowLoadingMore = false;
            _loadingRemainData = false;
        }

        /// <summary>
        /// Resets paging and the threshold so that a list stopped by an empty page can load more
        /// again.
        /// </summary>
        async void ExecuteRefreshCommand(object obj)
        {
            EmptyStatus = ListStatus.None;

            ShowLoadingMore = false;
            IsRefreshing = true;
            _currentPage = 1;

            RemainingItemsThreshold = 1;
            await LoadDataAsync();
            IsRefreshing = false;
        }

        /// <summary>
        /// Called from the offline or error state; it shows the loading state again and retries the
        /// current page.
        /// </summary>
        async void ExecuteReloadCommand(object obj)
        {
            IsNotIntenet = false;
            IsLoading = true;
            EmptyStatus = ListStatus.Loading;

            await LoadDataAsync();
        }

        async Task LoadDataAsync()
        {
            // The connectivity check comes before the busy check, so the offline state and alert
            // are shown even while another load is running.
            if (!App.IsInternetAvailable)
            {
                IsLoading = false;
                IsNotIntenet = true;
                EmptyStatus = ListStatus.Reload;

                await AlertManager.NoInternetAlertAsync(false);
                return;
            }

            IsNotIntenet = false;

            // A call made during a running load returns without loading and leaves the flags as
            // they are.
            if (_isLoadingData)
                return;

            _isLoadingData = true;

            try
            {
                // Favourites are requested first, and the result is applied before the recipe page
                // is handled.
                Task<Response<RecipesDataResponse, ErrorResponse>> fTask = SessionManager.Instance.Favoritos();

                if (_wizardItemsList?.Count > 0)
                {
                    // Runs only the first time, so WizardItems is filled once and the names are
                    // not added again on later pages or refreshes.
                    if (string.IsNullOrWhiteSpace(_options))
                    {
                        var groups = _wizardItemsList?.OrderBy(q => q.GroupId).GroupBy(q => q.GroupId);
                        foreach (var group in groups)
                        {
                            // Only groups that hold exactly one item are added to WizardItems;
                            // groups with several items are left out of it.
                            if (group.Count() == 1)
                            {
                                WizardItems.Add(group.FirstOrDefault());
                            }
                        }

                        foreach (var item in _wizardItemsList)
                        {
                            _options += item.Name + ",";
                        }

                        // Removes the trailing comma, so names X and Y give "X,Y".
                        if (_options.Length > 0)
                            _options = _options.Substring(0, _options.Length - 1);
                    }

                    try
                    {
                        // A failure while getting or applying favourites is ignored, so the recipe
                        // page still loads.
                        App.UpdateFavs(await fTask);
                    }
                    catch (Exception)
                    {
                    }

                    // The suggestion request starts only after the favourites have been awaited,
                    // unlike the listing branch below.
                    var response = SessionManager.Instance.TeSugiero(_options, _currentPage);
                    try
                    {
                        var result = await response;
                        if (result.IsSuccess)
                        {
                            // A null Data list is not treated as empty: the lifted comparison
                            // gives false, the loop below then throws, and the outer catch sets
                            // ErrorLoaded when the list is empty.
                            if (result.SuccessResponse?.Data?.Count <= 0)
                            {
                                RemainingItemsThreshold = -1;
                            }
                            else
                            {
                                // Page one replaces the list, and later pages are appended to it.
                                if (_currentPage == 1)
                                    Recipes?.Clear();

                                int i = 0;
                                foreach (var recipeModel in result.SuccessResponse?.Data)
                                {
                                    // Even positions in each page get a wide left margin and odd
                                    // positions a wide right one, counted from zero in that page.
                                    if (i % 2 == 0)
                                        Recipes?.Add(Recipe.FromRecipeModel(recipeModel, new Thickness(16, 7, 8, 7)));
                                    else
                                        Recipes?.Add(Recipe.FromRecipeModel(recipeModel, new Thickness(8, 7, 16, 7)));

                                    i++;
                                }

                                // The first two items get a top of 14 and the last two a bottom of
                                // 14; with five recipes, items 0 and 1 change their top and items
                                // 4 and 3 their bottom.
                                try
                                {
                                    if (Recipes?.Count > 0)
                                        Recipes[0].Padding = new Thickness(Recipes[0].Padding.Left, 14, Recipes[0].Padding.Right, Recipes[0].Padding.Bottom);
                                    if (Recipes.Count > 1)
                                        Recipes[1].Padding = new Thickness(Recipes[1].Padding.Left, 14, Recipes[1].Padding.Right, Recipes[1].Padding.Bottom);

                                    var last = Recipes.Count - 1;
                                    var previous = Recipes.Count - 2;
                                    if (last > 0)
                                        Recipes[last].Padding = new Thickness(Recipes[last].Padding.Left, Recipes[last].Padding.Top, Recipes[last].Padding.Right, 14);
                                    if (previous > 0)
                                        Recipes[previous].Padding = new Thickness(Recipes[previous].Padding.Left, Recipes[previous].Padding.Top, Recipes[previous].Padding.Right, 14);
                                }
                                catch
                                {
                                }
                            }
                        }
                        // A request that does not succeed leaves the list unchanged, and this
                        // shows NotDataFound only when nothing has been loaded.
                        EmptyStatus = Recipes?.Count > 0 ? ListStatus.None : ListStatus.NotDataFound;
                    }
                    catch (Exception)
                    {
                        EmptyStatus = Recipes?.Count > 0 ? ListStatus.None : ListStatus.ErrorLoaded;
                    }
                }
                else
                {
                    // The listing request and the favourites request both start before either is
                    // awaited.
                    var rTask = SessionManager.Instance.Recetas(_currentPage);

                    try
                    {
                        App.UpdateFavs(await fTask);
                    }
                    catch (Exception)
                    {
                    }

                    try
                    {
                        var reposnse = await rTask;
                        if (reposnse.IsSuccess)
                        {
                            // Same handling as the suggestion branch, except that the response
                            // itself is the list of recipes.
                            if (reposnse.SuccessResponse?.Count <= 0)
                            {
                                RemainingItemsThreshold = -1;
                            }
                            else
                            {
                                if (_currentPage == 1)
                                    Recipes?.Clear();

                                int i = 0;
                                foreach (var recipeModel in reposnse.SuccessResponse)
                                {
                                    if (i % 2 == 0)
                                        Recipes?.Add(Recipe.FromRecipeModel(recipeModel, new Thickness(16, 7, 8, 7)));
                                    else
                                        Recipes?.Add(Recipe.FromRecipeModel(recipeModel, new Thickness(8, 7, 16, 7)));

                                    i++;
                                }

                                try
                                {
                                    if (Recipes?.Count > 0)
                                        Recipes[0].Padding = new Thickness(Recipes[0].Padding.Left, 14, Recipes[0].Padding.Right, Recipes[0].Padding.Bottom);
                                    if (Recipes.Count > 1)
                                        Recipes[1].Padding = new Thickness(Recipes[1].Padding.Left, 14, Recipes[1].Padding.Right, Recipes[1].Padding.Bottom);

                                    var last = Recipes.Count - 1;
                                    var previous = Recipes.Count - 2;
                                    if (last > 0)
                                        Recipes[last].Padding = new Thickness(Recipes[last].Padding.Left, Recipes[last].Padding.Top, Recipes[last].Padding.Right, 14);
                                    if (previous > 0)
                                        Recipes[previous].Padding = new Thickness(Recipes[previous].Padding.Left, Recipes[previous].Padding.Top, Recipes[previous].Padding.Right, 14);
                                }
                                catch
                                {
                                }
                            }
                        }
                        EmptyStatus = Recipes?.Count > 0 ? ListStatus.None : ListStatus.NotDataFound;
                    }
                    catch (Exception)
                    {
                        EmptyStatus = Recipes?.Count > 0 ? ListStatus.None : ListStatus.ErrorLoaded;
                    }
                }
            }
            catch (Exception)
            {
                // Errors outside the inner handlers also keep any recipes already shown and show
                // ErrorLoaded only when the list is empty.
                EmptyStatus = Recipes?.Count > 0 ? ListStatus.None : ListStatus.ErrorLoaded;
            }

            // Clearing the busy flag here lets later calls load again, and setting _isFirstLoad
            // false lets OnAppearing reload.
            _isLoadingData = false;
            IsLoading = false;

            _isFirstLoad = false;
        }
    }
}
