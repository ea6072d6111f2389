/*
 * Loads recipes for one tag page by page into Recipes and tracks whether the list is loading, has
 * items or is empty. The constructor wires the commands and starts the first load. LoadDataAsync,
 * the refresh command and the load-more command each set or advance _currentPage before calling
 * LoadRecipesAsync. That method fetches favorites and the current page together and then sets the
 * list status. RemainingItemsThreshold doubles as an end-of-data flag: it is set to -1 when a page
 * comes back empty and reset to 1 by the initial load or a refresh.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Caldeno.Models;
using LanbeLia.Services;
using LanbeLia.Models.Api;
using Caldeno.Views.Navigation;

namespace Caldeno.ViewModels
{
    public class RecipesByTagViewModel : BaseViewModel
    {
        public RecipesByTagViewModel(string tag)
        {
            _tag = tag;
            OnRecipeTapCommand = new Command<Recipe>(ExecuteRecipeTapCommand);
            RemainingItemsThresholdReachedCommand = new Command(ExecuteRemainingItemsThresholdReachedCommand);
            RefreshCommand = new Command(ExecuteRefreshCommand);

            // The Task is not awaited, so the constructor returns before any data arrives.
            LoadDataAsync();
        }

        private bool _showLoadingMore = false;
        private bool _isRefreshing = false;
        private bool _loadingRemainData = false;
        private bool _loadingData = false;
        private string _tag = "";

        private int _currentPage = 1;

        public ObservableCollection<Recipe> Recipes { get; } = new ObservableCollection<Recipe>();

        private int _remainingItemsThreshold = 1;

        public int RemainingItemsThreshold
        {
            get { return _remainingItemsThreshold; }
            set { SetProperty(ref _remainingItemsThreshold, value); }
        }

        public bool ShowLoadingMore
        {
            get => _showLoadingMore; set => SetProperty(ref _showLoadingMore, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        ListStatus _recipesListStatus = ListStatus.Loading;
        public ListStatus RecipesLisStatus { get => _recipesListStatus; set => SetProperty(ref _recipesListStatus, value); }

        public string SelectedCatText { get => _tag; }

        public Command OnRecipeTapCommand { get; }
        public Command RemainingItemsThresholdReachedCommand { get; }
        public Command RefreshCommand { get; }

        private void Recipes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Recipes));
        }

        async void ExecuteRecipeTapCommand(Recipe r)
        {
            if (r == null)
                return;
            try
            {
                // Any navigation exception is swallowed, so a failed push leaves the user on this
                // page.
                await Shell.Current.Navigation.PushAsync(new RecipeDetailsPage(r));
            }
            catch (Exception)
            {

            }
        }

        private async void ExecuteRemainingItemsThresholdReachedCommand(object obj)
        {
            // A value of -1 means an earlier page was empty, so no further pages are requested
            // until a refresh resets it.
            if (RemainingItemsThreshold == -1)
                return;

            // The list can fire this command repeatedly while a page is still loading, and this
            // flag stops the loads from overlapping.
            if (_loadingRemainData)
                return;

            _loadingRemainData = true;

            ShowLoadingMore = true;
            var countBefore = Recipes.Count;
            _currentPage++;
            await LoadRecipesAsync();
            // If the page added nothing, because it was empty or the request failed, the counter
            // steps back so the next attempt asks for the same page; for example, a failing page 3
            // puts _currentPage back to 2.
            if (Recipes.Count == countBefore && _currentPage > 1)
                _currentPage--;
            ShowLoadingMore = false;
            _loadingRemainData = false;
        }

        private async void ExecuteRefreshCommand(object obj)
        {
            ShowLoadingMore = false;
            IsRefreshing = true;
            _currentPage = 1;
            // Refreshing re-enables incremental loading after an earlier empty page set the
            // threshold to -1.
            RemainingItemsThreshold = 1;
            await LoadRecipesAsync();
            IsRefreshing = false;
        }

        private async Task LoadDataAsync()
        {
            if (_loadingData)
                return;

            _loadingData = true;
            RecipesLisStatus = ListStatus.Loading;
            _currentPage = 1;
            RemainingItemsThreshold = 1;
            await LoadRecipesAsync();
            _loadingData = false;
        }

        private async Task LoadRecipesAsync()
        {
            try
            {
                // A blank tag skips loading entirely, so the status keeps its current value, which
                // is Loading on first use.
                if (!String.IsNullOrWhiteSpace(_tag))
                {
                    try
                    {
                        var favs = SessionManager.Instance.Favoritos();
                        // Both requests are started before either is awaited, so they run
                        // concurrently.
                        var recTask = SessionManager.Instance.RecetasByTag(_tag, _currentPage);

                        try
                        {
                            // A favorites failure is ignored so that the recipe results are still
                            // processed.
                            App.UpdateFavs(await favs);
                        }
                        catch (Exception)
                        {
                        }

                        var r_response = await recTask;

                        if (r_response.IsSuccess)
                        {
                            if (r_response.SuccessResponse.Count > 0)
                            {
                                // Page 1 replaces the list and later pages append to it; if page 1
                                // comes back empty, the old items stay and only the threshold
                                // changes.
                                if (_currentPage is 1)
                                    Recipes?.Clear();

                                foreach (var recetasResponse in r_response.SuccessResponse)
                                {
                                    Recipes.Add(Recipe.FromRecipeModel(recetasResponse, new Thickness(8, 7)));
                                }
                            }
                            else
                            {
                                // An empty page is taken as the end of the data.
                                RemainingItemsThreshold = -1;
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                    // The status depends only on the item count after the load, so a failed reload
                    // over existing items still reports Items.
                    RecipesLisStatus = (Recipes?.Count > 0 ? ListStatus.Items : ListStatus.Empty);
                }
            }
            catch (Exception)
            {
                RecipesLisStatus = (Recipes?.Count > 0 ? ListStatus.Items : ListStatus.Empty);
            }
        }
    }
}
