/*
 * Backs a favourites screen: it holds an observable collection of favourite recipes and another of
 * the user's top lists, and fills both from SessionManager calls. LoadDataAsync runs at
 * construction, on every later appearance and on pull-to-refresh. When any list is selected, the
 * recipes come from the favourites embedded in the selected lists; otherwise they come from the
 * full favourites call, whose result is also handed to App.UpdateFavs. Choosing lists snapshots
 * the current selection in ExecuteShowFavListsCommand, and OnUpdateList rebuilds the recipes only
 * when that selection changed. Flag fields stop a load from starting while another of the same
 * kind is still running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using FFImageLoading;
using FFImageLoading.Forms;
using Caldeno.Helpers;
using Caldeno.Models;
using Caldeno.Views;
using Caldeno.Views.Navigation;
using LanbeLia.Helpers;
using LanbeLia.Models;
using LanbeLia.Models.Api;
using LanbeLia.Services;
using UXDivers.Artina.Shared;
using UXDivers.Artina.Shared.Interfaces;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Caldeno.ViewModels
{
    public class FavoritesViewModel : BaseViewModel
    {
        /// <summary>
        /// Divisor applied to the display width in RowHeight.
        /// </summary>
        private const double SizeImage = 1.5625;

        private Recipe _selectedItem;
        private bool _isUpdateList;
        private CancellationTokenSource _cacellationTokenSource;

        public ObservableCollection<Recipe> List { get; } =
            new ObservableCollection<Recipe>();
        
        public ObservableCollection<ListTop> AllTagsList { get; } =
            new ObservableCollection<ListTop>();
        
        /// <summary>
        /// Hooks the collection handlers and creates the commands before starting the first load,
        /// so bindings and commands exist while data is still arriving.
        /// </summary>
        public FavoritesViewModel()
        {
            List.CollectionChanged += List_CollectionChanged;
            AllTagsList.CollectionChanged += AllTagsList_CollectionChanged;
            
            OnShareFavCommand = new Command<Recipe>(ExecuteShareFavCommand);
            OnShowFavListsCommand = new Command<Recipe>(ExecuteShowFavListsCommand);
            OnRecipeTapCommand = new Command<Recipe>(ExecuteRecipeTapCommand);
            OnRefreshCommand = new Command(ExecuteRefreshCommand);

            // Not awaited, so the constructor returns at once. _isFirstLoad stays true until this
            // load ends, which keeps OnAppearing from starting a second load meanwhile.
            LoadDataAsync();
        }

        public override async void OnAppearing()
        {
            base.OnAppearing();

            // The first appearance is skipped because the constructor has already started the
            // load. Every later appearance reloads the data.
            if (!_isFirstLoad)
            {
                await LoadDataAsync();
            }
        }

        private bool _isLoading;
        private bool _isRefreshing;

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

        /// <summary>
        /// Converts the display width from pixels to density-independent units, then divides by
        /// SizeImage. For example, a width of 1080 at density 3 gives 360, and 360 / 1.5625 =
        /// 230.4.
        /// </summary>
        public double RowHeight =>
            DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / SizeImage;

        public Command OnShareFavCommand { get; }
        public Command OnShowFavListsCommand { get; }

        public Command OnRecipeTapCommand { get; }
        public Command OnRefreshCommand { get; }

        /// <summary>
        /// Raises PropertyChanged for the List property on every add, remove or clear, so bindings
        /// to the property itself are re-evaluated, not only item templates.
        /// </summary>
        private void List_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(List));
        }

        /// <summary>
        /// Same as for List: each change to the lists collection re-notifies the AllTagsList
        /// property.
        /// </summary>
        private void AllTagsList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(AllTagsList));
        }

        /// <summary>
        /// Toggles a recipe's favourite state on the server. FavoriteId is changed before the
        /// request and set back if the request fails.
        /// </summary>
        public override async void ExecuteFavoriteCommand(Recipe recipe)
        {
            try
            {
                if (recipe != null)
                {
                    // A token source left from an earlier tap on the same recipe is cancelled and
                    // disposed before a new one is attached.
                    if (recipe.FavCancellationTokenSource != null)
                    {
                        recipe.FavCancellationTokenSource.Cancel();
                        recipe.FavCancellationTokenSource.TryDispose();
                        recipe.FavCancellationTokenSource = null;
                    }

                    recipe.FavCancellationTokenSource = new CancellationTokenSource();

                    if (recipe.IsFavorite)
                    {
                        //Delete
                        string favId = recipe.FavoriteId;
                        // The id is kept in favId and cleared on the recipe for the length of the
                        // delete request. It is restored in the failure branch below.
                        recipe.FavoriteId = "";
                        
                        var delResponse = await SessionManager.Instance.EliminarFav(favId);

                        if (delResponse.IsSuccess)
                        {
                            recipe.FavoriteId = "";
                            // On a successful delete, the recipe leaves the displayed collection
                            // straight away. The refreshes below then re-fetch the lists and the
                            // app-wide favourites.
                            List.Remove(recipe);
                            
                            // Runs without awaiting so the tap returns at once; the lists and the
                            // app-wide favourites are refreshed afterwards on the main thread, in
                            // an order that depends on whether a list filter is active.
                            Device.BeginInvokeOnMainThread(async ()=>
                            {
                                if (AllTagsList.Any(t => t.IsSelected))
                                {
                                    await LoadListsTopAsync();
                                    App.UpdateFavs(await SessionManager.Instance.Favoritos());
                                }
                                else
                                {
                                    App.UpdateFavs(await SessionManager.Instance.Favoritos());
                                    //update
                                    await LoadListsTopAsync();
                                }
                            });
                        }
                        else
                        {
                            recipe.FavoriteId = favId;
                        }
                    }
                    else
                    {
                        // "-1" is held in FavoriteId while the add request is in flight. On
                        // success it is replaced by the id in the response, which is null if the
                        // response has no data; on failure it becomes empty.
                        recipe.FavoriteId = "-1";
                        var response = await SessionManager.Instance.AgregarFav(recipe.Id);

                        if (response.IsSuccess)
                        {
                            recipe.FavoriteId = response.SuccessResponse?.Data?.Id;
                        }
                        else
                        {
                            recipe.FavoriteId = "";
                        }
                    }

                    // Reached after either branch completes, so the token source lives only for
                    // the length of one toggle.
                    recipe.FavCancellationTokenSource.TryDispose();
                    recipe.FavCancellationTokenSource = null;
                }
            }
            catch (Exception e)
            {
            }
        }

        private void ExecuteShareFavCommand(Recipe favorite)
        {
        }

        private string _listSelected = "";
        /// <summary>
        /// Opens the list chooser over AllTagsList, with OnUpdateList as the callback that receives
        /// the chosen lists.
        /// </summary>
        private async void ExecuteShowFavListsCommand(Recipe obj)
        {
            try
            {
                // Snapshots the current selection as comma-terminated ids in collection order. For
                // example, lists 3 and 7 selected gives "3,7,". OnUpdateList compares this string
                // against the new selection.
                _listSelected = "";
                AllTagsList?.ForEach(t =>
                {
                    if (t.IsSelected)
                    {
                        _listSelected += t.Id + ",";
                    }
                });
                await AlertManager.ChooseListTop(this.AllTagsList, OnUpdateList);

            }
            catch (Exception e)
            {
                
            }
        }

        /// <summary>
        /// Rebuilds the displayed recipes from the chooser's result, but only when the selection
        /// differs from the snapshot taken before the chooser opened.
        /// </summary>
        private async void OnUpdateList(List<Caldeno.Models.ListTop> list)
         {
             try
             {
                 // Built the same way as _listSelected, so the two strings are equal exactly when
                 // the same ids are selected in the same order.
                 var listSelected = "";
                 
                 list?.ForEach(t =>
                 {
                     if (t.IsSelected)
                     {
                         listSelected += t.Id + ",";
                     }
                 });

                 // For example, a snapshot of "3,7," and a new string of "3," differ, so the
                 // recipes reload. Two equal strings leave everything untouched, including
                 // IsLoading.
                 if (_listSelected != listSelected)
                 {
                     IsLoading = true;
                     
                     // Cleared before either branch, so the collection ends up holding only what
                     // the chosen branch adds.
                     List?.Clear();
                 
                     // With at least one list chosen, recipes come from the lists' embedded
                     // favourites and no network call is made. With none chosen, the full
                     // favourites call is used.
                     if (list?.Any(r => r.IsSelected) == true)
                     {
                         foreach (var tl in list)
                         {
                             if (tl.IsSelected)
                             {
                                 try
                                 {
                                     // Copies each chosen list's selection onto the matching entry
                                     // in AllTagsList. This only sets entries to selected; an
                                     // entry with no match throws, and that exception is
                                     // swallowed.
                                     AllTagsList.FirstOrDefault(t => t.Id == tl.Id).IsSelected = true;
                                 }
                                 catch
                                 {
                                     // ignored
                                 }
                             }
                         }
                     
                         if (AllTagsList.Any(t => t.IsSelected))
                         {
                             foreach (var tl in AllTagsList)
                             {
                                 if (tl.IsSelected)
                                 {
                                     var favsResponse = tl.Data?.Favoritos;

                                     if (favsResponse == null) continue;

                                     foreach (var r in favsResponse)
                                     {
                                         // A recipe found in several selected lists is added once,
                                         // matched by Id.
                                         if (!List.Any(rec => rec.Id == r.Id))
                                         {
                                             List.Add(Recipe.FromRecipeModel(r, new Thickness(0)));
                                         }
                                     }
                                 }
                             }
                         }
                     }
                     else
                     {

                         // The full favourites response is passed to App.UpdateFavs before its
                         // success is checked.
                         var response = await SessionManager.Instance.Favoritos();

                         App.UpdateFavs(response);

                         if (response.IsSuccess)
                         {
                             if (response.SuccessResponse?.Data?.Count > 0)
                             {
                                 if (List?.Count > 0)
                                 {
                                     // The index advances only when an item is kept, because
                                     // RemoveAt shifts later items down. For example, with [A, B,
                                     // C] and a response holding A and C: A is kept and i becomes
                                     // 1, B is removed and C moves to 1, C is kept, and the loop
                                     // ends at i = 2.
                                     for (int i = 0; i < List?.Count;)
                                     {
                                         if (response.SuccessResponse?.Data?.Any(r => r.Receta?.Id == List[i].Id) == false)
                                         {
                                             List.RemoveAt(i);
                                         }
                                         else
                                         {
                                             i++;
                                         }
                                     }
                                 }

                                 // Adds each favourite whose recipe id is not yet shown, so items
                                 // kept by the loop above are not duplicated.
                                 foreach (var f in response.SuccessResponse.Data)
                                 {
                                     if (!List.Any(r => r.Id == f.Receta?.Id))
                                     {
                                         List.Add(Recipe.FromRecipeModel(f, new Thickness(0)));
                                     }
                                 }
                             }
                         }
                     }
                     
                     IsLoading = false;


                 }
             }
             catch (Exception e)
             {
                 // IsLoading is cleared on failure as well, so the loading indicator does not stay
                 // on.
                 IsLoading = false;
                 
             }
         }

        /// <summary>
        /// IsRefreshing is set before the load so that LoadDataAsync leaves IsLoading alone while
        /// the refresh indicator is shown.
        /// </summary>
        private async void ExecuteRefreshCommand(object obj)
        {
            IsRefreshing = true;
            
            await LoadDataAsync();
            
            IsRefreshing = false;
        }

        /// <summary>
        /// Null taps are ignored. Otherwise the recipe details page is pushed onto the current
        /// Shell navigation stack.
        /// </summary>
        private async void ExecuteRecipeTapCommand(Recipe r)
        {
            if (r == null) return;
            
            try
            {
                await Shell.Current.Navigation.PushAsync(new RecipeDetailsPage(r));
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Replaces the displayed recipes with five fixed entries, each with a local image name and
        /// a duration text.
        /// </summary>
        private void LoadMockData()
        {
            List?.Clear();

            List.Add(new Recipe
            {
                Name = "Nombre de la receta… lorem ipsum…", Image = "fav1", Minutes = "30 Mins"
            });
            List.Add(new Recipe
            {
                Name = "Nombre de la receta… lorem ipsum…", Image = "fav2", Minutes = "45 Mins"
            });
            List.Add(new Recipe
            {
                Name = "Nombre de la receta… lorem ipsum…", Image = "fav3", Minutes = "10 Mins"
            });
            List.Add(new Recipe
            {
                Name = "Nombre de la receta… lorem ipsum…", Image = "fav4", Minutes = "45 Mins"
            });
            List.Add(new Recipe
            {
                Name = "Nombre de la receta… lorem ipsum…", Image = "fav5", Minutes = "45 Mins"
            });
        }

        /// <summary>
        /// Flags guarding re-entry: a call made while the same kind of load is running returns at
        /// once instead of starting a second one.
        /// </summary>
        private bool _isLoadingData = false;
        private bool _isLoadingLists = false;
        /// <summary>
        /// Merges the server's top lists into AllTagsList in place, so selection flags on existing
        /// entries survive the refresh.
        /// </summary>
        private async Task LoadListsTopAsync()
        {
            if (_isLoadingLists) return;

            _isLoadingLists = true;
            
            try
            {
                if (App.IsInternetAvailable)
                {
                    var response = await SessionManager.Instance.ListasTop();

                    if (response.IsSuccess)
                    {
                        if (response.SuccessResponse?.Data?.Count > 0)
                        {
                            foreach (var t in response.SuccessResponse?.Data)
                            {
                                if (AllTagsList.Any(tl => tl.Id == t.Id))
                                {
                                    // An existing entry only has its Data replaced; its Id, Name
                                    // and IsSelected are kept.
                                    AllTagsList.FirstOrDefault(tl => tl.Id == t.Id).Data = t;
                                }
                                else
                                {
                                    // New entries start unselected, and Data is left unset here.
                                    AllTagsList.Add(new ListTop()
                                    {
                                        Id = t.Id,
                                        Name = t.Nombre,
                                        IsSelected = false
                                    });
                                }
                            }

                            // Removes entries whose id is absent from the response. The index
                            // advances only when an entry is kept, as in the recipe loop above.
                            // This step is skipped when the response is empty or fails.
                            for (int i = 0; i < AllTagsList.Count;)
                            {
                                if (response.SuccessResponse.Data.Any(t => t.Id == AllTagsList[i].Id) == false)
                                {
                                    AllTagsList.Remove(AllTagsList[i]);
                                }
                                else
                                {
                                    i++;
                                }
                            }
                        }
                    } 
                }
            }
            catch (Exception e)
            {
            }
            
            // Reset after the try/catch, so a failed request still allows later calls.
            _isLoadingLists = false;
        }
        
        private bool _isFirstLoad = true;
        /// <summary>
        /// Full reload of recipes and lists. Which source the recipes come from depends on whether
        /// any list is selected when the call starts.
        /// </summary>
        private async Task LoadDataAsync()
        {
            if (_isLoadingData)
                return;

            _isLoadingData = true;

            // During a pull-to-refresh only the refresh indicator shows. Otherwise the loading
            // indicator is turned on.
            if (!IsRefreshing)
                IsLoading = true;


            try
            {
                List?.Clear();
                
                if (App.IsInternetAvailable)
                {
                    // The lists request is started before branching, so in the else branch it runs
                    // alongside the favourites request.
                    var lists = SessionManager.Instance.ListasTop();

                    // Filter active: the lists are merged first, and recipes are then taken from
                    // the embedded favourites of the selected lists.
                    if (AllTagsList?.Any(c => c.IsSelected) == true)
                    {
                        var response = await lists;
                    
                        if (response.IsSuccess)
                        {
                            if (response.SuccessResponse?.Data?.Count > 0)
                            {
                                if (response.SuccessResponse?.Data?.Count > 0)
                                {
                                    foreach (var t in response.SuccessResponse?.Data)
                                    {
                                        if (AllTagsList.Any(tl => tl.Id == t.Id))
                                        {
                                            try
                                            {
                                                AllTagsList.FirstOrDefault(tl => tl.Id == t.Id).Data = t;
                                            }
                                            catch
                                            {
                                                // ignored
                                            }
                                        }
                                        else
                                        {
                                            AllTagsList.Add(new ListTop()
                                            {
                                                Id = t.Id,
                                                Name = t.Nombre,
                                                Data = t,
                                                IsSelected = AllTagsList?.FirstOrDefault(top => top.Id == t.Id)?.IsSelected == true
                                            });
                                        }
                                    }

                                    for (int i = 0; i < AllTagsList.Count;)
                                    {
                                        if (response.SuccessResponse.Data.Any(t => t.Id == AllTagsList[i].Id) == false)
                                        {
                                            AllTagsList.Remove(AllTagsList[i]);
                                        }
                                        else
                                        {
                                            i++;
                                        }
                                    }
                                }
                            }
                        }


                        // True when no entry is selected, for example after the merge removed the
                        // selected ones. In that case every list contributes its favourites.
                        var isAllSelected = !AllTagsList.Any(t => t.IsSelected);
                        foreach (var tag in AllTagsList)
                        {
                            if (isAllSelected || tag.IsSelected)
                            {
                                var favs = tag.Data?.Favoritos;

                                if (favs == null) continue;

                                foreach (var r in favs)
                                {
                                    if (!List.Any(rec => rec.Id == r.Id))
                                    {
                                        List.Add(Recipe.FromRecipeModel(r, new Thickness(0)));
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // No filter: the favourites request is awaited first, and the lists
                        // request started above is awaited afterwards.
                        var favs = SessionManager.Instance.Favoritos();

                        var lists2 = lists;

                        var response = await favs;
                    
                        // Passed to App.UpdateFavs before its success is checked, the same as in
                        // OnUpdateList.
                        App.UpdateFavs(response);
                    
                        if (response.IsSuccess)
                        {
                            if (response.SuccessResponse?.Data?.Count > 0)
                            {
                                if (List?.Count > 0)
                                {
                                    // Drops shown recipes that the response no longer contains,
                                    // using the same keep-or-advance loop as in OnUpdateList.
                                    for (int i = 0; i < List?.Count;)
                                    {
                                        if (response.SuccessResponse?.Data?.Any(r => r.Receta?.Id == List[i].Id) == false)
                                        {
                                            List.RemoveAt(i);
                                        }
                                        else
                                        {
                                            i++;
                                        }
                                    }
                                }

                                foreach (var f in response.SuccessResponse.Data)
                                {
                                    if (!List.Any(r => r.Id == f.Receta?.Id))
                                    {
                                        List.Add(Recipe.FromRecipeModel(f, new Thickness(0)));
                                    }
                                }
                            }
                        }
                    
                    
                        // Awaits the lists request started before the branch, then merges it into
                        // AllTagsList the same way LoadListsTopAsync does, except that new entries
                        // get their Data here.
                        var responseLists = await lists2;

                        if (responseLists.IsSuccess)
                        {
                            if (responseLists.SuccessResponse?.Data?.Count > 0)
                            {
                                if (responseLists.SuccessResponse?.Data?.Count > 0)
                                {
                                    foreach (var t in responseLists.SuccessResponse?.Data)
                                    {
                                        if (AllTagsList.Any(tl => tl.Id == t.Id))
                                        {
                                            AllTagsList.FirstOrDefault(tl => tl.Id == t.Id).Data = t;
                                        }
                                        else
                                        {
                                            AllTagsList.Add(new ListTop()
                                            {
                                                Id = t.Id,
                                                Name = t.Nombre,
                                                Data = t,
                                                IsSelected = AllTagsList?.FirstOrDefault(top => top.Id == t.Id)
                                                    ?.IsSelected == true
                                            });
                                        }
                                    }

                                    for (int i = 0; i < AllTagsList.Count;)
                                    {
                                        if (responseLists.SuccessResponse.Data.Any(t => t.Id == AllTagsList[i].Id) ==
                                            false)
                                        {
                                            AllTagsList.Remove(AllTagsList[i]);
                                        }
                                        else
                                        {
                                            i++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With no connection, nothing is fetched. The recipes were already cleared
                    // above, so the screen is left empty.
                    AlertManager.NoInternetAlert( false);
                }
            }
            catch (Exception e)
            {
            }
                
            // Runs after success, failure or the offline alert. It marks the first load done, so
            // later OnAppearing calls reload, and it releases the re-entry guard.
            _isFirstLoad = false;
                
            IsLoading = false;

            _isLoadingData = false;
        }
    }
}
