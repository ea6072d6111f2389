/*
 * Loads recipe search results one page at a time into Recipes for a list that asks for more items
 * as it nears its end. The constructor stores the search text and starts the page 1 load without
 * awaiting it. The threshold command raises _currentPage, awaits LoadDataAsync and lowers the page
 * again if no recipes were added. LoadDataAsync is guarded by _isLoadingData, so overlapping calls
 * return at once and add nothing. IsLoading, IsRefreshing and ShowLoadingMore each raise a change
 * for ShowEmptyMessage, which is derived from all three.
 */
using System;
using System.Collections.ObjectModel;
using Caldeno.Models;
using LanbeLia.Helpers;
using LanbeLia.Services;
using Xamarin.Forms;

namespace Caldeno.ViewModels
{
    public class SearchResultRecipesViewModel : BaseViewModel
    {
        #region fileds

        bool _showLoadingMore;
        bool _isLoadingData;
        int _currentPage = 1;
        int _remainingItemsThreshold = 1;
        string _searchText = "";
        bool _isLoading = true;
        bool _isRefreshing;
        bool _loadingRemainData;
        Action _onCloseSearch;

        #endregion

        #region Properties
        public ObservableCollection<WizardItemModel> WizardItems { get; } = new ObservableCollection<WizardItemModel>();
        public ObservableCollection<Recipe> Recipes { get; } = new ObservableCollection<Recipe>();
        public SearchResultRecipesViewModel(string searchText, Action onCloseAction = null)
        {
            _searchText = searchText;
            _onCloseSearch = onCloseAction; 
            // Each add or clear re-raises PropertyChanged for Recipes, so bindings on the whole
            // collection are refreshed too.
            Recipes.CollectionChanged += Recipes_CollectionChanged;
            OnRecipeTapCommand = new Command<Recipe>(ExecuteRecipeTapCommand);
            OnBackCommand = new Command(ExecuteBackCommand);
            RemainingItemsThresholdReachedCommand = new Command(ExecuteRemainingItemsThresholdReachedCommand);
            RefreshCommand = new Command(ExecuteRefreshCommand);
            OnTapFavoriteCommand = new Command<Recipe>(ExecuteTapFavoriteRecipeCommand);
            IsLoading = true;
            // Not awaited, so the constructor returns before any data arrives. IsLoading stays
            // true until LoadDataAsync reaches its finally block.
            LoadDataAsync();
        }
        #endregion

        #region Comands
        /// <summary>
        /// True only when no load, refresh or page fetch is running. It does not look at
        /// Recipes.Count.
        /// </summary>
        public bool ShowEmptyMessage => !IsRefreshing && !ShowLoadingMore && !IsLoading;
        public Action OnRestart { get; set; }
        public Command OnWizardRestartCommand { get; }
        public Command OnRecipeTapCommand { get; }
        public Command OnBackCommand { get; }
        public Command RemainingItemsThresholdReachedCommand { get; }
        public Command RefreshCommand { get; }
        public Command OnTapFavoriteCommand { get; }

        public int RemainingItemsThreshold
        {
            get => _remainingItemsThreshold;
            set => SetProperty(ref _remainingItemsThreshold, value);
        }

        public bool ShowLoadingMore
        {
            get => _showLoadingMore;
            set
            {
                if (SetProperty(ref _showLoadingMore, value, nameof(ShowLoadingMore)))
                {
                    OnPropertyChanged(nameof(ShowEmptyMessage));
                }

            }
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set
            {
                if (SetProperty(ref _isRefreshing, value, nameof(IsRefreshing)))
                {
                    OnPropertyChanged(nameof(ShowEmptyMessage));
                }
            }
        }

        public bool IsLoading
        {
            get => _isLoading; 
            set
            {
                if (SetProperty(ref _isLoading, value, nameof(IsLoading)))
                {
                    OnPropertyChanged(nameof(ShowEmptyMessage));
                }
            }
        }
        #endregion

        #region Events
        void Recipes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Recipes));
        }

        void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(WizardItems));
        }

        #endregion

        #region methods
        /// <summary>
        /// A null tap is ignored, and any navigation exception is caught and dropped.
        /// </summary>
        async void ExecuteRecipeTapCommand(Recipe r)
        {
            if (r == null)
            {
                return;
            }
            try
            {
                await Shell.Current.Navigation.PushAsync(new Views.Navigation.RecipeDetailsPage(r));
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The page is popped first. Then AppMobileSettings.IsSearch is cleared, and only after
        /// that does the callback given to the constructor run.
        /// </summary>
        async void ExecuteBackCommand(object obj)
        {
            await Shell.Current.Navigation.PopAsync();

            AppMobileSettings.IsSearch = false;
            _onCloseSearch?.Invoke();
        }

        async void ExecuteRemainingItemsThresholdReachedCommand(object obj)
        {
            // Because this handler is async void, the command returns at its first await. Without
            // this flag, repeated threshold events would start overlapping page requests.
            if (_loadingRemainData)
                return;

            _loadingRemainData = true;
            ShowLoadingMore = true;
            // The page number goes up before the request and goes back down when the load fails,
            // is skipped or adds nothing.
            _currentPage++;
            var countBefore = Recipes.Count;
            // If LoadDataAsync returns early because a load is already running, the count does not
            // change, so the page number is rolled back. For example, 20 recipes before and 20
            // after sends page 3 back to 2.
            await LoadDataAsync();
            if (Recipes.Count <= countBefore)
                _currentPage--;

            ShowLoadingMore = false;

            _loadingRemainData = false;
        }

        async void ExecuteRefreshCommand(object obj)
        {
        }

        void ExecuteTapFavoriteRecipeCommand(Recipe recipe)
        {

        }
        #endregion

        #region Metodos

        async System.Threading.Tasks.Task LoadDataAsync()
        {
            if (_isLoadingData)
                return;

            _isLoadingData = true;

            try
            {
                // The request uses the current _searchText and _currentPage. A failed response
                // (IsSuccess false) changes nothing.
                var rr = await SessionManager.Instance.RecetasBuscar(_searchText, _currentPage);

                if (rr.IsSuccess)
                {
                    if (rr.SuccessResponse.Count <= 0)
                    {
                        // Setting the threshold to -1 stops the CollectionView from raising
                        // RemainingItemsThresholdReached, so no more pages are requested after an
                        // empty one. Returning here also skips the page 1 clear, so an empty first
                        // result leaves Recipes as it was.
                        RemainingItemsThreshold = -1;
                        return;
                    }

                    // Only page 1 replaces the list; later pages append to it.
                    if (_currentPage == 1)
                        Recipes?.Clear();


                    foreach (var model in rr.SuccessResponse)
                    {
                        // Each model becomes a Recipe, passed a left, top, right, bottom Thickness
                        // of 8, 7, 8, 7.
                        Recipes.Add(Recipe.FromRecipeModel(model, new Thickness(8, 7, 8, 7)));
                    }
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                _isLoadingData = false;
                // This runs on every path past the _isLoadingData guard, including exceptions.
                // That lets ShowEmptyMessage become true after the first load, even a failed one.
                IsLoading = false;
            }
        }


        #endregion

    }
}
