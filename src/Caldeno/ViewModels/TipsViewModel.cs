/*
 * Backs a screen that shows a horizontal list of tips and a list of recipes, both loaded through
 * SessionManager. The constructor wires change notifications and commands, then starts
 * LoadDataAsync. OnAppearing reloads only when Tips is empty after the first load, and the refresh
 * command runs the same load again. LoadDataAsync starts three requests at once. It fills Tips
 * from the tips response and Recipes from the Novedades response, passes favorites to
 * App.UpdateFavs, and sets ListTipsStatus and ListRecipesStatus. The flags _loadingData,
 * IsRefreshing, IsLoading and _isFirstLoad coordinate overlapping calls. Tapping a tip or recipe
 * pushes its details page onto Shell navigation.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Helpers;
using Caldeno.Models;
using LanbeLia.Models.Api;
using LanbeLia.Services;
using Xamarin.Forms;
using TipModel = LanbeLia.Models.Api.TipModel;

namespace Caldeno.ViewModels
{
    public class TipsViewModel : BaseViewModel
    {
        /// <summary>
        /// Set while LoadDataAsync runs, so a second call from the constructor, OnAppearing or
        /// refresh returns at once instead of loading in parallel.
        /// </summary>
        private bool _loadingData = false;

        public ObservableCollection<Tip> Tips { get; } = new ObservableCollection<Tip>();
        public ObservableCollection<Recipe> Recipes { get; } = new ObservableCollection<Recipe>();

        private bool _isLoading;
        private bool _isRefreshing;
        private ListStatus _listTipsStatus;
        private ListStatus _listRecipesStatus;

        /// <summary>
        /// Cleared only when a LoadDataAsync call gets past the connectivity check and the
        /// _loadingData guard and reaches its end; until then OnAppearing skips its own reload.
        /// </summary>
        private bool _isFirstLoad = true;

        public TipsViewModel()
        {
            // Raises PropertyChanged for the whole collection property on every add, remove or
            // clear, so bindings to Tips itself re-evaluate.
            Tips.CollectionChanged += Tips_CollectionChanged;
            Recipes.CollectionChanged += Recipes_CollectionChanged;

            OnTipTapCommand = new Command<Tip>(ExecuteTipTapCommand);
            OnRecipeTapCommand = new Command<Recipe>(ExecuteRecipeTapCommand);
            RefreshCommand = new Command(ExecuteRefreshCommand);
            OnTapFavoriteCommand = new Command<Recipe>(ExecuteTapFavoriteRecipeCommand);

            // Starts the first load without waiting for it; the constructor returns while the
            // requests run, and the status properties update as results arrive.
            LoadDataAsync();
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public ListStatus ListTipsStatus
        {
            get => _listTipsStatus;
            set => SetProperty(ref _listTipsStatus, value);
        }

        public ListStatus ListRecipesStatus
        {
            get => _listRecipesStatus;
            set => SetProperty(ref _listRecipesStatus, value);
        }

        public Command OnTipTapCommand { get; }
        public Command OnRecipeTapCommand { get; }
        public Command RefreshCommand { get; }
        public Command OnTapFavoriteCommand { get; }

        private void Tips_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Tips));
        }

        private void Recipes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Recipes));
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            // Reloads only after a finished first load has left the list empty, so it does not
            // duplicate the constructor's load.
            if (Tips?.Count <= 0 && !_isFirstLoad)
            {
                await LoadDataAsync();
            }
        }

        /// <summary>
        /// IsRefreshing is set before the load so LoadDataAsync skips the IsLoading indicator. It
        /// is cleared once the load returns, including the early returns for no internet or a load
        /// already running.
        /// </summary>
        private async void ExecuteRefreshCommand(object obj)
        {
            IsRefreshing = true;
            ListTipsStatus = ListStatus.Refreshing;

            await LoadDataAsync();

            IsRefreshing = false;
        }

        private void ExecuteTapFavoriteRecipeCommand(Recipe recipe)
        {
        }

        private async void LoadMockData()
        {
            Tips?.Clear();

            Tips.Add(new Tip()
            {
                Id = "1",
                Image = "tips_image",
                Title = "¿CÓMO SABER SI UN HUEVO SIRVE?",
                Content = "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit."
            });
            Tips.Add(new Tip()
            {
                Id = "2",
                Image = "tips_image",
                Title = "¿CÓMO SABER SI UN HUEVO SIRVE?",
                Content = "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit."
            });
            Tips.Add(new Tip()
            {
                Id = "3",
                Image = "tips_image",
                Title = "¿CÓMO SABER SI UN HUEVO SIRVE?",
                Content = "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit."
            });
            Tips.Add(new Tip()
            {
                Id = "4",
                Image = "tips_image",
                Title = "¿CÓMO SABER SI UN HUEVO SIRVE?",
                Content = "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit."
            });
            Tips.Add(new Tip()
            {
                Id = "5",
                Image = "tips_image",
                Title = "¿CÓMO SABER SI UN HUEVO SIRVE?",
                Content = "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit."
            });

            Recipes?.Clear();

            Recipes.Add(new Recipe()
            {
                Name = "TINGA DE POLLO",
                Image = "https://storage.example/publicresources/hoy-toca/recetas/2_Tinga_Pollo.jpg",
                Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.",
                Minutes = "40"
            });
            Recipes.Add(new Recipe()
            {
                Name = "PIZZA",
                Image = "https://storage.example/publicresources/hoy-toca/recetas/137_PizzaSupernutritiva.jpg",
                Description = "Nombre de la receta Lorem ipsum….",
                Minutes = "45"
            });
            Recipes.Add(new Recipe()
            {
                Name = "TINGA DE POLLO",
                Image = "https://storage.example/publicresources/hoy-toca/recetas/2_Tinga_Pollo.jpg",
                Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.",
                Minutes = "40"
            });
            Recipes.Add(new Recipe()
            {
                Name = "PIZZA",
                Image = "https://storage.example/publicresources/hoy-toca/recetas/137_PizzaSupernutritiva.jpg",
                Description = "Nombre de la receta Lorem ipsum….",
                Minutes = "45"
            });
            Recipes.Add(new Recipe()
            {
                Name = "TINGA DE POLLO",
                Image = "https://storage.example/publicresources/hoy-toca/recetas/2_Tinga_Pollo.jpg",
                Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.",
                Minutes = "40"
            });
            Recipes.Add(new Recipe()
            {
                Name = "PIZZA",
                Image = "https://storage.example/publicresources/hoy-toca/recetas/137_PizzaSupernutritiva.jpg",
                Description = "Nombre de la receta Lorem ipsum….",
                Minutes = "45"
            });

            try
            {
                // Last() throws InvalidOperationException on an empty collection, and the catch
                // then leaves the list as it is.
                Recipes.Last().Padding = new Thickness(17, 0, 17, 0);
            }
            catch
            {
            }
        }

        private async void ExecuteTipTapCommand(Tip tip)
        {
            // ToList copies the current tips, so the details page gets the tapped tip plus a
            // snapshot of the whole list.
            await Shell.Current.Navigation.PushAsync(new Views.Navigation.TipDetailsPage(tip, Tips?.ToList()));
        }

        private async void ExecuteRecipeTapCommand(Recipe recipe)
        {
            // Null taps are ignored, and any exception from the push is caught so it does not
            // escape this async void handler.
            if (recipe != null)
            {
                try
                {
                    await Shell.Current.Navigation.PushAsync(new Views.Navigation.RecipeDetailsPage(recipe));
                }
                catch (Exception ex)
                {
                }
            }
        }

        private async Task LoadDataAsync()
        {
            // When offline, both lists are marked Reload and an alert is shown. The method then
            // returns before touching _loadingData or _isFirstLoad.
            if (!App.IsInternetAvailable)
            {
                ListTipsStatus = ListStatus.Reload;
                ListRecipesStatus = ListStatus.Reload;
                await AlertManager.NoInternetAlertAsync(false);
                return;
            }
            if (_loadingData)
                return;
            _loadingData = true;

            // During pull-to-refresh the refresh indicator is already visible, so the separate
            // loading indicator is raised only for other loads.
            if (!IsRefreshing)
                IsLoading = true;

            ListTipsStatus = ListStatus.Loading;
            ListRecipesStatus = ListStatus.Loading;

            try
            {
                // All three requests start before any is awaited, so they run at the same time.
                // They are then consumed in the order tips, favorites, novedades. An exception
                // from any await jumps to the catch and leaves the later steps undone.
                var tipsTask = SessionManager.Instance.Tips();
                var favsTask = SessionManager.Instance.Favoritos();
                var novTask = SessionManager.Instance.Novedades();

                var response = await tipsTask;
                if (response.IsSuccess)
                {
                    // Tips are replaced only when the response has at least one item. A failed or
                    // empty response keeps the earlier items.
                    if (response.SuccessResponse?.Count > 0)
                    {
                        Tips?.Clear();
                        foreach (TipModel item in response.SuccessResponse)
                            Tips.Add(Tip.FromTipModel(item, new Thickness()));

                        try
                        {
                            // Adds an outer margin of 19 on the left of the first card and the
                            // right of the last. With a single tip both lines hit the same item,
                            // and it ends with only the right margin (0,0,19,0).
                            Tips.First().Margin = new Thickness(19, 0, 0, 0);
                            Tips.Last().Margin = new Thickness(0, 0, 19, 0);
                        }
                        catch
                        {
                        }
                    }
                }
                // The status follows the collection, not the response. For example, a failed
                // request with three old tips still gives HasItems.
                ListTipsStatus = Tips.Count > 0 ? ListStatus.HasItems : ListStatus.Empty;

                // The favorites response is passed as it is to App.UpdateFavs; its success flag is
                // not checked here.
                App.UpdateFavs(await favsTask);

                var novResponse = await novTask;
                if (novResponse.IsSuccess)
                {
                    if (novResponse.SuccessResponse?.Count > 0)
                    {
                        Recipes?.Clear();
                        foreach (RecipeModel item in novResponse.SuccessResponse)
                            Recipes.Add(Recipe.FromRecipeModel(item, new Thickness(16, 0, 0, 0)));
                        try
                        {
                            Recipes.First().Padding = new Thickness(19, 0, 0, 0);
                            Recipes.Last().Padding = new Thickness(16, 0, 19, 0);
                        }
                        catch
                        {
                        }
                    }
                }
                // Zero recipes map to Empty, and any other count maps to ListStatus.None.
                ListRecipesStatus = Recipes.Count > 0 ? ListStatus.None : ListStatus.Empty;
            }
            catch (Exception ex)
            {
                // After an exception, a list that still has items keeps its showing status, and an
                // empty one switches to Reload.
                ListTipsStatus = Tips.Count > 0 ? ListStatus.HasItems : ListStatus.Reload;
                ListRecipesStatus = Recipes.Count > 0 ? ListStatus.None : ListStatus.Reload;
            }

            // Reached after both success and a caught failure. It clears the guard so later calls
            // can load again and marks the first load as done.
            IsLoading = false;
            _loadingData = false;
            _isFirstLoad = false;
        }
    }
}
