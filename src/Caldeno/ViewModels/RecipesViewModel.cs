using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Caldeno.Helpers;
using Caldeno.Models;
using Caldeno.Views.Navigation;
using Caldeno.Views.Navigation.Alerts;
using LanbeLia.Helpers;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Caldeno.ViewModels
{
    public class RecipesViewModel : BaseViewModel
    {
        private bool _showLoadingMore;
        private bool _isRefreshing;
        private bool _loadingRemainData;
        private int _currentPage = 1;

        private int _remainingItemsThreshold = 1;

        const double _sizeHeaderImage = 2.701587200164795;

        private int _positionTips;
        int _firstVisibleItemIndex;
        int _lastVisibleItemIndex = -1;
        private bool _isLoading = true;
        bool _loadingData;
        bool _isFirstTimeLoading = true;
        bool _loadingRecipes;
        bool _loadingCategories;
        string _recipesBanner = "";
        ListStatus _recipesListStatus = ListStatus.Loading;
        ListStatus _catsListStatus = ListStatus.Loading;

        public ObservableCollection<Category> Categories { get; } = new ObservableCollection<Category>();
        public ObservableCollection<Recipe> Recipes { get; } = new ObservableCollection<Recipe>();
        public ObservableCollection<Tip> Tips { get; } = new ObservableCollection<Tip>();

        /// <summary>
        /// The collection handlers re-raise a property change for the collection itself on every
        /// add or remove. The first load starts here without being awaited.
        /// </summary>
        public RecipesViewModel()
        {
            Categories.CollectionChanged += Categories_CollectionChanged;
            Recipes.CollectionChanged += Recipes_CollectionChanged;
            Tips.CollectionChanged += Tips_CollectionChanged;

            OnRecipeTapCommand = new Command<Recipe>(ExecuteRecipeTapCommand);
            OnTipTapCommand = new Command<Tip>(ExecuteTipTapCommand);
            OnSelCatCommand = new Command<Category>(ExecuteSelCatCommand);
            OnTapArrowCommand = new Command<string>(ExecuteTapArrowCommand);
            LoadMoreCommand = new Command(ExecuteLoadMoreCommand);
            RefreshCommand = new Command(ExecuteRefreshCommand);
            OnClearFilterCommand = new Command<Recipe>(ExecuteClearFilterCommand);

            LoadDataAsync();
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            // A reload on appearing happens after the first load only when categories are still
            // missing, or when a category request is pending in AppMobileSettings. The text is
            // refreshed first so the pending selection shows before the data arrives.
            if (Categories?.Count <= 0 && !_isFirstTimeLoading || AppMobileSettings.OnRecipesByCategory && !_isFirstTimeLoading)
            {
                OnPropertyChanged(nameof(SelectedCatText));
                await LoadDataAsync();
            }

            // The first appearance belongs to the load the constructor started.
            _isFirstTimeLoading = false;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
        }


        public int PositionTips
        {
            get => _positionTips;
            set => SetProperty(ref _positionTips, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value);
        }

        public bool IsLoadingCategories
        {
            get => _loadingCategories;
            set => SetProperty(ref _loadingCategories, value);
        }

        public int FirstVisibleItemIndex
        {
            get => _firstVisibleItemIndex;
            set
            {
                if (SetProperty(ref _firstVisibleItemIndex, value))
                {
                    OnPropertyChanged(nameof(LeftArrowEnabled));
                    OnPropertyChanged(nameof(RightArrowEnabled));
                }
            }
        }

        public int LastVisibleItemIndex
        {
            get => _lastVisibleItemIndex;
            set
            {
                if (SetProperty(ref _lastVisibleItemIndex, value))
                {
                    OnPropertyChanged(nameof(LeftArrowEnabled));
                    OnPropertyChanged(nameof(RightArrowEnabled));
                }
            }
        }

        public int RemainingItemsThreshold
        {
            get => _remainingItemsThreshold;
            set => SetProperty(ref _remainingItemsThreshold, value);
        }

        public bool ShowLoadingMore
        {
            get => _showLoadingMore;
            set => SetProperty(ref _showLoadingMore, value);
        }

        public bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public ListStatus RecipesLisStatus
        {
            get => _recipesListStatus;
            set => SetProperty(ref _recipesListStatus, value);
        }

        public ListStatus CatsLisStatus
        {
            get => _catsListStatus;
            set => SetProperty(ref _catsListStatus, value);
        }

        public String RecipesBanner
        {
            get => _recipesBanner;
            set => SetProperty(ref _recipesBanner, value);
        }

        /// <summary>
        /// Builds the header text, such as "TEMPORADA / Verano", from the selection. This getter
        /// also rewrites selection state. A pending AppMobileSettings request replaces all flags
        /// with that category and sub-category. Otherwise it keeps only the first selected
        /// category, and the first selected item inside it.
        /// </summary>
        public string SelectedCatText
        {
            get
            {
                string str = "";

                if (AppMobileSettings.OnRecipesByCategory)
                {
                    Categories.ForEach(ca =>
                    {
                        ca.IsSelected = false;
                        ca.List.ForEach(cae =>
                        {
                            cae.IsSelected = false;
                        });
                    });

                    // Only the first category with the pending Id is marked. If no sub-category
                    // URL matches, the text holds only the category name.
                    foreach (var c in Categories)
                    {
                        if (c.Id == AppMobileSettings.OnRecipeCategoryId)
                        {
                            c.IsSelected = true;
                            str += c.Name?.ToUpper();
                            foreach (var item in c.List)
                            {
                                if (AppMobileSettings.OnRecipeSubCategoryUrl == item.Url)
                                {
                                    item.IsSelected = true;
                                    str = str + " / " + item.Name;
                                    break;
                                }
                            }

                            break;
                        }
                    }
                }
                else if (Categories.Any(cat => cat.IsSelected))
                {
                    foreach (var cat in Categories)
                    {
                        if (cat.IsSelected)
                        {
                            Categories.ForEach(ca =>
                            {
                                ca.IsSelected = false;
                            });

                            cat.IsSelected = true;
                            str += cat.Name?.ToUpper();
                            foreach (var c in cat.List)
                            {
                                if (c.IsSelected)
                                {
                                    cat.List?.ForEach(ca =>
                                    {
                                        ca.IsSelected = false;
                                    });

                                    c.IsSelected = true;
                                    str = str + " / " + c.Name;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }

                return str;
            }
        }

        /// <summary>
        /// The arrows follow the category carousel's visible range. A LastVisibleItemIndex of -1
        /// means it has not been reported yet, so right is enabled by default.
        /// </summary>
        public bool LeftArrowEnabled => FirstVisibleItemIndex > 0;

        public bool RightArrowEnabled
        {
            get
            {
                if (LastVisibleItemIndex != -1)
                {
                    return LastVisibleItemIndex < Categories?.Count - 1;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// Screen width in device-independent units.
        /// </summary>
        public double WidthHeaderImage => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;

        /// <summary>
        /// Keeps the header image at a fixed width-to-height ratio. For example, a width of 360
        /// gives a height of about 133.3.
        /// </summary>
        public double HeightHeaderImage => WidthHeaderImage / _sizeHeaderImage;

        public Action<int, ScrollToPosition> TapArrow { get; set; }

        public Action<Category, ScrollToPosition, bool> ScrollToCatgegory { get; set; }

        public Command OnRecipeTapCommand { get; }
        public Command OnTipTapCommand { get; }
        public Command OnSelCatCommand { get; }
        public Command OnTapArrowCommand { get; }
        public Command RemainingItemsThresholdReachedCommand { get; }
        public Command RefreshCommand { get; }
        public Command LoadMoreCommand { get; }
        public Command OnTapFavoriteCommand { get; }
        public Command OnClearFilterCommand { get; }

        private void Recipes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Recipes));
        }

        private void Tips_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Tips));
        }

        private void Categories_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Categories));
        }

        async void ExecuteTipTapCommand(Tip t)
        {
            await Shell.Current.Navigation.PushAsync(new TipDetailsPage(t, Tips?.ToList()));
        }

        async void ExecuteRecipeTapCommand(Recipe r)
        {
            if (r == null)
            {
                return;
            }

            try
            {
                await Shell.Current.Navigation.PushAsync(new RecipeDetailsPage(r));
            }
            catch (Exception ee)
            {
            }
        }

        /// <summary>
        /// Opens the picker with the current categories. The popup reports the choice through
        /// UpdateCatList.
        /// </summary>
        async void ExecuteSelCatCommand(Category cat)
        {
            await Shell.Current.Navigation.PushPopupAsync(
                new SelectRecipeCategoryPopupPage(
                    cat?.Id,
                    Categories.ToList(),
                    UpdateCatList));
        }

        /// <summary>
        /// Loads the next page when the list nears its end. It stops when the end was reached (-1)
        /// or a load is running. The page number is incremented before the request. A load that
        /// adds nothing rolls it back, so a retry asks for the same page.
        /// </summary>
        async void ExecuteLoadMoreCommand(object obj)
        {
            if (RemainingItemsThreshold == -1)
            {
                return;
            }

            if (_loadingRemainData)
            {
                return;
            }

            _loadingRemainData = true;
            ShowLoadingMore = true;

            var countBefore = Recipes.Count;
            _currentPage++;

            // A request that fails (a timeout, or a filtered load that is cancelled) ends the load
            // as one that added nothing.
            try
            {
                if (string.IsNullOrWhiteSpace(GetSelectedSubCatUrl()))
                {

                    var t1 = await SessionManager.Instance.Recetas(_currentPage);

                    if (t1.IsSuccess)
                    {
                        if (t1.SuccessResponse.Count <= 0)
                        {
                            RemainingItemsThreshold = -1;
                        }
                        else
                        {
                            // Only a reset page counter reaches 1 here, since it was just incremented
                            // from at least 1.
                            if (_currentPage == 1)
                            {
                                Recipes?.Clear();
                            }

                            foreach (var r in t1.SuccessResponse)
                            {
                                Recipes.Add(Recipe.FromRecipeModel(r, new Thickness(8, 7)));
                            }
                        }
                    }
                }
                else
                {
                    await LoadRecipesByCatAsync();
                }
            }
            catch (Exception e)
            {
            }

            if (Recipes.Count == countBefore && _currentPage > 1)
                _currentPage--;

            ShowLoadingMore = false;
            _loadingRemainData = false;
        }

        /// <summary>
        /// Moves the category carousel by one item. The index is changed first, and then the view
        /// is asked to scroll to it.
        /// </summary>
        void ExecuteTapArrowCommand(string option)
        {
            if (option == "left")
            {
                if (FirstVisibleItemIndex > 0)
                {
                    TapArrow?.Invoke(--FirstVisibleItemIndex, ScrollToPosition.Start);
                }
            }
            else if (option == "right")
            {
                // The visible range is not known yet, so counting starts from index 0 before
                // stepping.
                if (LastVisibleItemIndex == -1)
                {
                    LastVisibleItemIndex++;
                }

                if (LastVisibleItemIndex < (Categories?.Count ?? 0) - 1)
                {
                    TapArrow?.Invoke(++LastVisibleItemIndex, ScrollToPosition.End);
                }
            }
        }

        /// <summary>
        /// Callback from the category popup. Exactly the given category and item become selected,
        /// and paging restarts from page 1 before the filtered load.
        /// </summary>
        async void UpdateCatList(string catid, string catiditem)
        {
            Categories?.ForEach(c =>
            {
                c.IsSelected = c.Id == catid;

                c.List?.ForEach(l =>
                {
                    l.IsSelected = l.Id == catiditem;
                });
            });

            _currentPage = 1;
            RemainingItemsThreshold = 1;

            OnPropertyChanged(nameof(SelectedCatText));

            try
            {
                await LoadRecipesByCatAsync();
            }
            catch (TaskCanceledException)
            {
            }
        }

        /// <summary>
        /// Copies the selection flags from list onto the items with the same Id in cats. Every Id
        /// in list must exist in cats, or d is null and the assignment throws.
        /// </summary>
        void UpdateList(List<CategoryItem> list, List<CategoryItem> cats)
        {
            foreach (var c in list)
            {
                var d = cats.FirstOrDefault(i => i.Id == c.Id);
                d.IsSelected = c.IsSelected;
            }
        }

        /// <summary>
        /// Pull-to-refresh. It resets paging and reloads page 1, either unfiltered or for the
        /// selected sub-category. Recipes are cleared only when the new page has items, so an empty
        /// response keeps the old list.
        /// </summary>
        async void ExecuteRefreshCommand(object obj)
        {
            ShowLoadingMore = false;
            IsRefreshing = true;

            _currentPage = 1;
            RemainingItemsThreshold = 1;
            if (string.IsNullOrWhiteSpace(GetSelectedSubCatUrl()))
            {
                try
                {
                    var t1 = await SessionManager.Instance.Recetas(1);

                    if (t1.IsSuccess)
                    {
                        if (t1.SuccessResponse.Count <= 0)
                        {
                            RemainingItemsThreshold = -1;
                        }
                        else
                        {
                            if (_currentPage == 1)
                            {
                                Recipes?.Clear();
                            }

                            foreach (var r in t1.SuccessResponse)
                            {
                                Recipes.Add(Recipe.FromRecipeModel(r, new Thickness(8, 7)));
                            }
                        }
                    }

                    RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.NoData;
                }
                catch (Exception e)
                {
                    RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.NoData;
                }
            }
            else
            {
                try
                {
                    await LoadRecipesByCatAsync();
                }
                catch (TaskCanceledException)
                {
                }
            }

            IsRefreshing = false;
        }

        /// <summary>
        /// Drops every category and item selection, and then reloads the unfiltered list from page
        /// 1.
        /// </summary>
        async void ExecuteClearFilterCommand(Recipe obj)
        {
            Categories?.ForEach(c =>
            {
                c.IsSelected = false;

                c.List?.ForEach(l =>
                {
                    l.IsSelected = false;
                });
            });

            OnPropertyChanged(nameof(SelectedCatText));

            await ReloadLoadAllRecipesAsync();
        }


        /// <summary>
        /// Fills the lists with fixed sample data. The second group of categories repeats Ids 1–3,
        /// so Id lookups match the first group only.
        /// </summary>
        void LoadMockData()
        {
            Categories.Add(new Category
            {
                Id = "1",
                Name = "TIPOS DE RECETAS",
                IsSelected = false,
                List = new List<CategoryItem>
                {
                    new CategoryItem
                    {
                        Id = "1",
                        Name = "Tipo receta 1",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "2",
                        Name = "Tipo receta 2",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "3",
                        Name = "Tipo receta 3",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "4",
                        Name = "Tipo receta 4",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "5",
                        Name = "Tipo receta 5",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "6",
                        Name = "Tipo receta 6",
                        IsSelected = false
                    },
                }
            });

            Categories.Add(new Category
            {
                Id = "2",
                Name = "INGREDIENTES",
                IsSelected = false,
                List = new List<CategoryItem>
                {
                    new CategoryItem
                    {
                        Id = "1",
                        Name = "Ingrediente 1",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "2",
                        Name = "Ingrediente 2",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "3",
                        Name = "Ingrediente 3",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "4",
                        Name = "Ingrediente 4",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "5",
                        Name = "Ingrediente 5",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "6",
                        Name = "Ingrediente 6",
                        IsSelected = false
                    },
                }
            });

            Categories.Add(new Category
            {
                Id = "3",
                Name = "TEMPORADA",
                IsSelected = false,
                List = new List<CategoryItem>
                {
                    new CategoryItem
                    {
                        Id = "1",
                        Name = "Cuaresma",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "2",
                        Name = "Dia de las madres",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "3",
                        Name = "Vacaciones",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "4",
                        Name = "Verano",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "5",
                        Name = "Regreso a clases",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "6",
                        Name = "Fiestas Patrias",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "7",
                        Name = "Dia de Muertos",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "8",
                        Name = "Recetas Navideñas",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "9",
                        Name = "Cena de año nuevo",
                        IsSelected = false
                    },
                    new CategoryItem
                    {
                        Id = "10",
                        Name = "San Valentín",
                        IsSelected = false
                    },
                }
            });

            Categories.Add(new Category
            {
                Id = "1",
                Name = "TIPOS DE RECETAS",
                List = new List<CategoryItem>
                {
                    new CategoryItem
                    {
                        Id = "1",
                        Name = "Categoria 1"
                    },
                    new CategoryItem
                    {
                        Id = "2",
                        Name = "Categoria 2"
                    },
                    new CategoryItem
                    {
                        Id = "3",
                        Name = "Categoria 3"
                    }
                }
            });
            Categories.Add(new Category
            {
                Id = "2",
                Name = "INGREDIENTES",
                List = new List<CategoryItem>
                {
                    new CategoryItem
                    {
                        Id = "1",
                        Name = "Categoria 1"
                    },
                    new CategoryItem
                    {
                        Id = "2",
                        Name = "Categoria 2"
                    },
                    new CategoryItem
                    {
                        Id = "3",
                        Name = "Categoria 3"
                    }
                }
            });
            Categories.Add(new Category
            {
                Id = "3",
                Name = "TEMPORADA",
                IsSelected = true,
                List = new List<CategoryItem>
                {
                    new CategoryItem
                    {
                        Id = "1",
                        Name = "Categoria 1"
                    },
                    new CategoryItem
                    {
                        Id = "2",
                        Name = "Categoria 2",
                        IsSelected = true
                    },
                    new CategoryItem
                    {
                        Id = "3",
                        Name = "Categoria 3"
                    }
                }
            });

            Recipes?.Clear();

            Recipes.Add(new Models.Recipe
            {
                Name = "TINGA DE POLLO",
                Image = "https://recipes-storage.example/publicresources/hoy-toca/recetas/2_Tinga_Pollo.jpg",
                Description =
                    "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.",
                Minutes = "40"
            });
            Recipes.Add(new Models.Recipe
            {
                Name = "PIZZA",
                Image = "https://recipes-storage.example/publicresources/hoy-toca/recetas/137_PizzaSupernutritiva.jpg",
                Description =
                    "Nombre de la receta Lorem ipsum….",
                Minutes = "45"
            });
            Recipes.Add(new Models.Recipe
            {
                Name = "TINGA DE POLLO",
                Image = "https://recipes-storage.example/publicresources/hoy-toca/recetas/2_Tinga_Pollo.jpg",
                Description =
                    "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.",
                Minutes = "40"
            });
            Recipes.Add(new Models.Recipe
            {
                Name = "PIZZA",
                Image = "https://recipes-storage.example/publicresources/hoy-toca/recetas/137_PizzaSupernutritiva.jpg",
                Description =
                    "Nombre de la receta Lorem ipsum….",
                Minutes = "45"
            });
            Recipes.Add(new Models.Recipe
            {
                Name = "TINGA DE POLLO",
                Image = "https://recipes-storage.example/publicresources/hoy-toca/recetas/2_Tinga_Pollo.jpg",
                Description =
                    "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.",
                Minutes = "40"
            });
            Recipes.Add(new Models.Recipe
            {
                Name = "PIZZA",
                Image = "https://recipes-storage.example/publicresources/hoy-toca/recetas/137_PizzaSupernutritiva.jpg",
                Description =
                    "Nombre de la receta Lorem ipsum….",
                Minutes = "45"
            });

            Tips.Add(new Models.Tip
            {
                Id = "1",
                Image = "tips_image",
                Title = "¿CÓMO SABER SI UN HUEVO SIRVE?",
                Content =  
                    "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit.",
            });

            Tips.Add(new Models.Tip
            {
                Id = "2",
                Image = "tips_image",
                Title = "¿CÓMO SABER SI UN HUEVO SIRVE?",
                Content =  
                    "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit.",
            });

            Tips.Add(new Models.Tip
            {
                Id = "3",
                Image = "tips_image",
                Title = "¿CÓMO SABER SI UN HUEVO SIRVE?",
                Content =  
                    "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit.",
            });

            Tips.Add(new Models.Tip
            {
                Id = "4",
                Image = "tips_image",
                Title = "¿CÓMO SABER SI UN HUEVO SIRVE?",
                Content =  
                    "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit.",
            });

            Tips.Add(new Models.Tip
            {
                Id = "5",
                Image = "tips_image",
                Title = "¿CÓMO SABER SI UN HUEVO SIRVE?",
                Content =  
                    "Lorem ipsum dolor sit amet, consectetur lorem adipiscing elit lorem ipsum dolor sit amet, ipsum consectetur adipiscing elit.",
            });
        }

        /// <summary>
        /// Starts the banner, category, recipe and tip loads on a worker thread. Each service call
        /// is chained with ContinueWith and not awaited, so the returned task finishes as soon as
        /// the calls are dispatched, not when their data has arrived. _loadingData is cleared at
        /// that point too.
        /// </summary>
        private Task LoadDataAsync()
        {
            return Task.Run(() =>
            {
                // Check-then-set on a pool thread. Two calls close together can both pass this
                // check.
                if (_loadingData)
                {
                    return;
                }

                _loadingData = true;

                // Bindable state is changed on the main thread because this body runs on the
                // thread pool.
                Device.BeginInvokeOnMainThread(() =>
                {
                    RecipesLisStatus = ListStatus.Loading;
                    CatsLisStatus = ListStatus.Loading;
                });

                try
                {

                    if (App.IsInternetAvailable)
                    {
                            SessionManager.Instance.RecipesBanner()
                            .ContinueWith(recipeBannerTask => {
                                if (recipeBannerTask.Result?.IsSuccess ?? false)
                                {
                                    RecipesBanner = recipeBannerTask.Result?.SuccessResponse?.FirstOrDefault()?.BannerImage;
                                }
                            },
                            new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)).Token
                        );
                    }

                    // Categories are fetched only while the list is empty. Once loaded, later
                    // appearances skip straight to LoadRecipes, so the order is categories first,
                    // then recipes.
                    if (Categories?.Count <= 0)
                    {
                        if (App.IsInternetAvailable)
                        {
                            SessionManager.Instance.Categorias()
                                   .ContinueWith(catTask =>
                                   {
                                       if (catTask.IsCanceled || catTask.IsFaulted)
                                       {
                                           Device.BeginInvokeOnMainThread(() =>
                                               {
                                                   OnPropertyChanged(nameof(SelectedCatText));
                                                   CatsLisStatus = Categories?.Count > 0 ? ListStatus.Success : ListStatus.Error;
                                               });
                                           return;
                                       }

                                       if (catTask.IsCompleted)
                                       {
                                           try
                                           {
                                               Device.BeginInvokeOnMainThread(() =>
                                               {
                                                   // The clear and each Add are queued to the main
                                                   // thread in order, so the clear runs before the new
                                                   // items even though it is not awaited.
                                                   Categories?.Clear();
                                               });

                                               var r_cat = catTask.Result;

                                               if (r_cat.IsSuccess)
                                               {
                                                   if (r_cat.SuccessResponse?.Count > 0)
                                                   {
                                                       foreach (var c in r_cat.SuccessResponse)
                                                       {
                                                           var category = new Category
                                                           {
                                                               Id = c.Id,
                                                               Name = c.Nombre?.ToLower() == "recetas" ? "TIPOS DE RECETAS" : c.Nombre?.ToUpper(),
                                                               IsSelected = AppMobileSettings.OnRecipesByCategory && c.Id == AppMobileSettings.OnRecipeCategoryId,
                                                               List = new List<CategoryItem>()
                                                           };

                                                           foreach (var cp in c.Categorias)
                                                           {
                                                               category.List.Add(new CategoryItem
                                                               {
                                                                   Id = cp.Id,
                                                                   Name = cp.Nombre,
                                                                   Url = cp.Url,
                                                                   IsSelected = AppMobileSettings.OnRecipesByCategory && cp.Url == AppMobileSettings.OnRecipeSubCategoryUrl
                                                               });
                                                           }

                                                           Device.BeginInvokeOnMainThread(() =>
                                                           {
                                                               Categories.Add(category);
                                                           });
                                                       }
                                                   }
                                               }
                                           }
                                           catch (Exception e)
                                           {
                                           }

                                           // Read on the main thread, after the queued Adds: the
                                           // worker reading the list while they run would throw.
                                           Device.BeginInvokeOnMainThread(() =>
                                           {
                                               if (Categories.Any(c => c.IsSelected))
                                               {
                                                   ScrollToCatgegory?.Invoke(Categories.FirstOrDefault(c => c.IsSelected), ScrollToPosition.MakeVisible, false);
                                               }
                                           });

                                           // The pending request is consumed once the categories
                                           // are built, so the next appearance does not apply it
                                           // again. The initial selection is kept by IsSelected
                                           // set above.
                                           AppMobileSettings.OnRecipesByCategory = false;
                                           AppMobileSettings.OnRecipeCategoryId = "";
                                           AppMobileSettings.OnRecipeSubCategoryUrl = "";

                                           Device.BeginInvokeOnMainThread(() =>
                                           {
                                               OnPropertyChanged(nameof(SelectedCatText));
                                               CatsLisStatus = Categories?.Count > 0 ? ListStatus.Success : ListStatus.NoData;

                                               // Recipes are loaded only after categories, because the
                                               // selected sub-category URL decides between the full
                                               // list and the filtered one; queued after the adds, so
                                               // the categories are in place.
                                               LoadRecipes();
                                           });
                                       }
                                   });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                                {
                                    OnPropertyChanged(nameof(SelectedCatText));
                                    CatsLisStatus = Categories?.Count > 0 ? ListStatus.Success : ListStatus.Error;
                                });

                            AlertManager.NoInternetAlert(false);
                        }
                    }
                    else
                    {
                        // Categories are already present, so only the recipes are reloaded.
                        LoadRecipes();
                    }

                    if (App.IsInternetAvailable)
                    {
                        SessionManager.Instance.Tips()
                                    .ContinueWith(tipsTask => {
                                        if (tipsTask.IsCanceled || tipsTask.IsFaulted)
                                        {
                                            return;
                                        }

                                        if (tipsTask.IsCompleted)
                                        {
                                            try
                                            {
                                                var r_tips = tipsTask.Result;

                                                if (r_tips.IsSuccess)
                                                {
                                                    if (r_tips.SuccessResponse?.Count > 0)
                                                    {
                                                        Device.BeginInvokeOnMainThread(() =>
                                                            {
                                                                Tips?.Clear();
                                                            });

                                                        foreach (var tip in r_tips.SuccessResponse)
                                                        {
                                                            // Each tip is added in its own queued call. The
                                                            // margin fix below is queued after all of them, so
                                                            // it sees the full list.
                                                            Device.BeginInvokeOnMainThread(() =>
                                                            {
                                                                try
                                                                {
                                                                    Tips.Add(Tip.FromTipModel(tip));
                                                                }
                                                                catch (Exception e)
                                                                {
                                                                }
                                                            });
                                                        }

                                                        Device.BeginInvokeOnMainThread(() =>
                                                        {
                                                            try
                                                            {
                                                                // Adds top spacing to the first tip and trailing
                                                                // spacing to the last one. The catch covers an empty
                                                                // list, where First and Last throw.
                                                                Tips.First().Margin = new Thickness(0, 10, 0, 0);

                                                                Tips.Last().Margin = new Thickness(Tips.Last().Margin.Left, 0, 10, 0);
                                                            }
                                                            catch
                                                            {

                                                            }
                                                        });
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                            }
                                        }
                                    },
                                        new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)).Token
                                    );
                    }
                }
                catch (Exception e)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        CatsLisStatus = Categories?.Count > 0 ? ListStatus.Success : ListStatus.NoData;
                        RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.NoData;
                    });
                }

                // Reset runs as soon as the async calls are dispatched, not when they complete.
                _loadingData = false;
            });
        }

        /// <summary>
        /// Picks between the full list (page 1) and the filtered list, depending on whether a
        /// sub-category URL is selected.
        /// </summary>
        void LoadRecipes()
        {
            // Paging restarts, as either list is loaded from page 1.
            _currentPage = 1;
            Device.BeginInvokeOnMainThread(() =>
            {
                RemainingItemsThreshold = 1;
                OnPropertyChanged(nameof(SelectedCatText));
            });

            if (string.IsNullOrWhiteSpace(GetSelectedSubCatUrl()))
            {
                if (App.IsInternetAvailable)
                {

                    SessionManager.Instance.Recetas(1)
                                  .ContinueWith(t => {
                                      if (t.IsCanceled || t.IsFaulted)
                                      {
                                          Device.BeginInvokeOnMainThread(() =>
                                              {
                                                  RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.Error;
                                              });
                                          return;
                                      }

                                      if (t.IsCompleted)
                                      {
                                          try
                                          {
                                              var r = t.Result;

                                              if (r.IsSuccess)
                                              {
                                                  if (r.SuccessResponse.Count <= 0)
                                                  {
                                                      Device.BeginInvokeOnMainThread(() =>
                                                      {
                                                          RemainingItemsThreshold = -1;
                                                      });
                                                  }
                                                  else
                                                  {
                                                      Device.BeginInvokeOnMainThread(() =>
                                                      {
                                                          Recipes?.Clear();
                                                      });

                                                      foreach (var recipe in r.SuccessResponse)
                                                      {
                                                          Device.BeginInvokeOnMainThread(() =>
                                                          {
                                                              Recipes.Add(Recipe.FromRecipeModel(recipe, new Thickness(8, 7)));
                                                          });
                                                      }
                                                  }
                                              }
                                          }
                                          catch (Exception e)
                                          {
                                          }
                                      }

                                      Device.BeginInvokeOnMainThread(() =>
                                          {
                                              RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.NoData;
                                          });
                                  });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.Error;
                    });
                }
            }
            else
            {
                LoadRecipesByCatAsync()
                    .ContinueWith(t => {
                                   if (t.IsCanceled || t.IsFaulted)
                                   {
                                       Device.BeginInvokeOnMainThread(() =>
                                       {
                                           OnPropertyChanged(nameof(SelectedCatText));
                                           CatsLisStatus = Categories?.Count > 0 ? ListStatus.Success : ListStatus.Error;
                                       });
                                       return;
                                   }

                        if (t.IsCompleted)
                        {
                            if (Categories.Any(c => c.IsSelected))
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    ScrollToCatgegory?.Invoke(Categories.FirstOrDefault(c => c.IsSelected), ScrollToPosition.MakeVisible, false);
                                });
                            }
                            // Clears the pending category request after a filtered load, so it
                            // applies only once.
                            AppMobileSettings.OnRecipesByCategory = false;
                            AppMobileSettings.OnRecipeCategoryId = "";
                            AppMobileSettings.OnRecipeSubCategoryUrl = "";
                        }

                        Device.BeginInvokeOnMainThread(() =>
                                   {
                                       OnPropertyChanged(nameof(SelectedCatText));
                                       CatsLisStatus = Categories?.Count > 0 ? ListStatus.Success : ListStatus.NoData;
                                   });
                               }
                    );
            }
        }

        /// <summary>
        /// Loads one page of recipes for the selected sub-category URL at _currentPage. The
        /// returned task is completed by the continuation, not by this method, and is cancelled
        /// when the request fails. If a load is already running, nothing is loaded and the task
        /// handed back is already completed. Favourites are refreshed in parallel and their result
        /// is not awaited.
        /// </summary>
        Task LoadRecipesByCatAsync()
        {
            var _tcs = new TaskCompletionSource<bool>();

            // Guard against overlapping loads. The flag is cleared only on the paths that also
            // complete the task. An exception caught below leaves it set, which blocks every later
            // call.
            if (_loadingRecipes)
            {
                _tcs.TrySetResult(false);
                return _tcs.Task;
            }

            _loadingRecipes = true;

            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RecipesLisStatus = ListStatus.Loading;

                    // This is queued to the main thread, so it can run after the results below are
                    // already being added. That is why the success branch also clears on page 1.
                    if (_currentPage == 1)
                    {
                        if (Recipes?.Count > 0)
                        {
                            Recipes?.Clear();
                        }
                    }
                });

                var t_url = GetSelectedSubCatUrl();

                if (App.IsInternetAvailable)
                {
                    SessionManager.Instance.Favoritos()
                   .ContinueWith(t => {
                       if (t.IsCompleted)
                       {
                           App.UpdateFavs(t.Result);
                       }
                   },
                   new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);

                    SessionManager.Instance.RecetasPorCategoria(t_url, _currentPage)
                  .ContinueWith(t =>
                  {
                      if (t.IsCanceled || t.IsFaulted)
                      {
                          Device.BeginInvokeOnMainThread(() =>
                          {
                              RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.Error;
                              OnPropertyChanged(nameof(SelectedCatText));
                          });
                          // The flag must be cleared before the task is completed, or a caller
                          // that awaits and then loads again would be turned away.
                          _loadingRecipes = false;
                          _tcs.SetCanceled();
                          return;
                      }

                      if (t.IsCompleted)
                      {
                          var r = t.Result;

                          if (r.IsSuccess)
                          {
                              // An empty page marks the end of the list. RemainingItemsThreshold =
                              // -1 then stops ExecuteLoadMoreCommand until a refresh or a category
                              // change resets it to 1.
                              if (r.SuccessResponse.Count <= 0)
                              {
                                  Device.BeginInvokeOnMainThread(() =>
                                  {
                                      RemainingItemsThreshold = -1;
                                  });
                              }
                              else
                              {
                                  var firstPage = _currentPage == 1;
                                  // The page-1 clear, the duplicate check and the adds run as one
                                  // main-thread step, so the check sees the list as it is cleared.
                                  Device.BeginInvokeOnMainThread(() =>
                                  {
                                      if (firstPage)
                                      {
                                          if (Recipes?.Count > 0)
                                          {
                                              Recipes?.Clear();
                                          }
                                      }

                                      foreach (var busquedaReceta in r.SuccessResponse)
                                      {
                                          // Skips entries without a recipe and recipes already in the list.
                                          if (busquedaReceta.Recetas != null && !Recipes.Any(rec => rec.Id == busquedaReceta.Recetas?.Id))
                                          {
                                              Recipes.Add(Recipe.FromRecipeModel(busquedaReceta.Recetas, new Thickness(8, 7)));
                                          }
                                      }
                                  });
                              }
                          }
                      }

                      Device.BeginInvokeOnMainThread(() =>
                                   {
                                       RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.NoData;
                                       OnPropertyChanged(nameof(SelectedCatText));
                                   });
                      _loadingRecipes = false;
                      _tcs.TrySetResult(true);
                  });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.Error;
                        OnPropertyChanged(nameof(SelectedCatText));
                    });
                    _loadingRecipes = false;
                    _tcs.TrySetResult(false);
                }
            }
            catch (Exception e)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.Error;
                });
            }

            return _tcs.Task;
        }

        /// <summary>
        /// Resets paging and reloads page 1 of the unfiltered list. The reset happens even when a
        /// load is already running and this call returns early. It shares the _loadingRecipes guard
        /// with LoadRecipesByCatAsync, so both never run at once.
        /// </summary>
        async Task ReloadLoadAllRecipesAsync()
        {
            _currentPage = 1;
            RemainingItemsThreshold = 1;

            try
            {
                if (_loadingRecipes)
                {
                    return;
                }

                _loadingRecipes = true;

                Device.BeginInvokeOnMainThread(() =>
                {
                    RecipesLisStatus = ListStatus.Loading;

                    // This is always true here, since _currentPage was set to 1 above.
                    if (_currentPage == 1)
                    {
                        if (Recipes?.Count > 0)
                        {
                            Recipes?.Clear();
                        }
                    }
                });

                try
                {
                    SessionManager.Instance.Favoritos()
                   .ContinueWith(t => {
                       if (t.IsCompleted)
                       {
                           App.UpdateFavs(t.Result);
                       }
                   },
                   new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)).Token);
                }
                catch (Exception e)
                {
                }

                var t1 = await SessionManager.Instance.Recetas(1);

                if (t1.IsSuccess)
                {
                    if (t1.SuccessResponse.Count <= 0)
                    {
                        RemainingItemsThreshold = -1;
                    }
                    else
                    {
                        if (_currentPage == 1)
                        {
                            try
                            {
                                if (Recipes?.Count > 0)
                                {
                                    Recipes?.Clear();
                                }
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.StackTrace);
                            }
                        }

                        foreach (var r in t1.SuccessResponse)
                        {
                            try
                            {
                                Recipes.Add(Recipe.FromRecipeModel(r, new Thickness(8, 7)));
                            }
                            catch (Exception e)
                            {
                            }
                        }
                    }
                }

                RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.NoData;
                OnPropertyChanged(nameof(SelectedCatText));
            }
            catch (Exception e)
            {
                RecipesLisStatus = Recipes?.Count > 0 ? ListStatus.Success : ListStatus.Error;
            }

            _loadingRecipes = false;
        }

        /// <summary>
        /// Returns the URL of the first selected sub-category under the first selected category, or
        /// an empty string when none is selected. An empty result means the unfiltered list is
        /// used. A pending AppMobileSettings request counts as a selection even before IsSelected
        /// is set.
        /// </summary>
        string GetSelectedSubCatUrl()
        {
            var url = "";
            foreach (var c in Categories)
            {
                if (c.IsSelected ||
                    AppMobileSettings.OnRecipesByCategory && c.Id == AppMobileSettings.OnRecipeCategoryId)
                {
                    foreach (var item in c.List)
                    {
                        if (item.IsSelected ||
                            AppMobileSettings.OnRecipesByCategory && item.Url == AppMobileSettings.OnRecipeSubCategoryUrl)
                        {
                            url = item.Url;
                            break;
                        }
                    }

                    // Only the first matching category is checked. If it has no selected item, the
                    // result stays empty even when a later category has one.
                    break;
                }
            }

            return url;
        }
    }
}
