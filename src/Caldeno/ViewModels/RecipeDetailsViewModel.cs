/*
 * Backs a recipe details screen. It holds one current recipe and copies its ingredients, steps,
 * products, tags, comments and related recipes into observable collections. It also exposes
 * commands for sharing, adding to a top list, commenting, rating, browsing a tag and jumping to a
 * related recipe. Both constructors wire collection-change handlers and commands, then call
 * LoadDataAsync, which fills the collections from the recipe and calls LoadExtras to fetch the
 * user's rating, the server comments and the related list. Server results arrive on background
 * continuations, so every change to bound state is queued onto the main thread with
 * Device.BeginInvokeOnMainThread. The guest flag in AppMobileSettings gates the favorite, comment
 * and rating commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading;
using Caldeno.Helpers;
using Caldeno.Models;
using Caldeno.Services;
using LanbeLia.Helpers;
using LanbeLia.Models;
using LanbeLia.Models.Api;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.ViewModels
{
    /// <summary>
    /// Derives from BaseViewModel, whose SetProperty, OnPropertyChanged and IsBusy are used here
    /// for binding notifications.
    /// </summary>
    public class RecipeDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Recipe currently shown. ExecuteRecipeTapCommand replaces it, and so does the id
        /// constructor once its fetch succeeds. In that constructor it is null until then, which is
        /// why most reads use the null-conditional operator.
        /// </summary>
        private Recipe _recipe;
        /// <summary>
        /// Recipe shown before the last related-recipe tap; LoadExtras may append it back into
        /// RelatedRecipes when reloading in place.
        /// </summary>
        private Recipe _prevRecipe;

        //Lists
        public ObservableCollection<IngredientRecipe> Ingredients { get; } = new ObservableCollection<IngredientRecipe>();
        public ObservableCollection<StepRecipe> Steps { get; } = new ObservableCollection<StepRecipe>();
        public ObservableCollection<Products> Products { get; } = new ObservableCollection<Products>();
        public ObservableCollection<string> Tags { get; } = new ObservableCollection<string>();
        public ObservableCollection<Comment> Comments { get; } = new ObservableCollection<Comment>();
        /// <summary>
        /// Cards of other recipes, fetched on the first load and then edited in place on related
        /// taps, so it is not refetched when the shown recipe changes.
        /// </summary>
        public ObservableCollection<Recipe> RelatedRecipes { get; } = new ObservableCollection<Recipe>();



        /// <summary>
        /// Whole stars from 0 to 5, derived from the recipe rating in LoadDataAsync.
        /// </summary>
        private int _ratingStars;

        /// <summary>
        /// Set as a side effect of reading Video: Image when there is no video URL, Loading
        /// otherwise.
        /// </summary>
        private VideoState _videoState;


        /// <summary>
        /// Starts true and is set to HasVideo each time UpdateData runs.
        /// </summary>
        private bool _isVideoReadyToPlay = true;

        /// <summary>
        /// Top lists handed to the favorite popup; LoadListTopAsync empties it and refills it only
        /// from a non-empty response.
        /// </summary>
        private List<ListTopModel> _listTops = new List<ListTopModel>();

        /// <summary>
        /// Used when the caller already holds the recipe, so loading starts at once and the related
        /// list is fetched fresh because reloadFromNov is false.
        /// </summary>
        public RecipeDetailsViewModel(Recipe recipe)
        {
            // Initialize
            _recipe = recipe;
            // _recipeId keeps the id of the recipe the page was opened with; taps on related
            // recipes do not change it.
            this._recipeId = recipe.Id;

            // Raising Video makes bindings call its getter, which sets VideoState from the recipe
            // just assigned.
            OnPropertyChanged(nameof(Video));

            // Handlers are attached before any load so that every add and clear re-raises the
            // collection's property name for bindings.
            Ingredients.CollectionChanged += Ingredients_CollectionChanged;
            Steps.CollectionChanged += Steps_CollectionChanged;
            Products.CollectionChanged += Products_CollectionChanged;
            Tags.CollectionChanged += Tags_CollectionChanged;
            Comments.CollectionChanged += Comments_CollectionChanged;
            RelatedRecipes.CollectionChanged += RelatedRecipes_CollectionChanged;

            // Commands are built here because the command properties are get-only.
            OnRecipeTapCommand = new Command<Recipe>(ExecuteRecipeTapCommand);
            OnShareCommand = new Command(ExecuteShareCommand);
            OnFavoriteCommand = new Command(ExecuteFavoriteCommand);
            AddCommentCommand = new Command(ExecuteAddCommentTapCommand);

            RateRecipeCommand = new Command<string>(ExecuteRateRecipeCommand);
            OnShowMoreCommand = new Command<Comment>(ExecuteShowMoreCommentCommand);
            OnTapTagCommand = new Command<string>(ExecuteTapTagCommand);

            // Load lists
            LoadListTopAsync();

            // Load data
            LoadDataAsync(false);
        }

        /// <summary>
        /// Used when only an id is known: the recipe is fetched first, and until that finishes
        /// _recipe is null, the page shows empty values and IsBusy is true.
        /// </summary>
        public RecipeDetailsViewModel(string recipeid)
        {
            // With _recipe still null, HasVideo is false here, so reading Video puts VideoState at
            // Image.
            OnPropertyChanged(nameof(Video));

            Ingredients.CollectionChanged += Ingredients_CollectionChanged;
            Steps.CollectionChanged += Steps_CollectionChanged;
            Products.CollectionChanged += Products_CollectionChanged;
            Tags.CollectionChanged += Tags_CollectionChanged;
            Comments.CollectionChanged += Comments_CollectionChanged;
            RelatedRecipes.CollectionChanged += RelatedRecipes_CollectionChanged;

            OnRecipeTapCommand = new Command<Recipe>(ExecuteRecipeTapCommand);
            OnShareCommand = new Command(ExecuteShareCommand);
            OnFavoriteCommand = new Command(ExecuteFavoriteCommand);
            AddCommentCommand = new Command(ExecuteAddCommentTapCommand);

            RateRecipeCommand = new Command<string>(ExecuteRateRecipeCommand);
            OnShowMoreCommand = new Command<Comment>(ExecuteShowMoreCommentCommand);
            OnTapTagCommand = new Command<string>(ExecuteTapTagCommand);

            IsBusy = true;


            // Load data
            //Get product by ID
            SessionManager.Instance.RecetasById(recipeid).ContinueWith(t =>
            {
                // The continuation runs on a thread-pool thread; only a finished, non-faulted,
                // non-cancelled task with a success result and at least one recipe leads to a
                // load, otherwise the page stays empty.
                if (t.IsCompleted && !t.IsFaulted && !t.IsCanceled)
                {
                    if (t.Result?.IsSuccess ?? false)
                    {
                        if ((t.Result?.SuccessResponse?.Count ?? 0) > 0)
                        {
                            // Only the first returned recipe is used; the Thickness is the card
                            // padding handed to Recipe.FromRecipeModel.
                            _recipe = Recipe.FromRecipeModel(t.Result?.SuccessResponse?.FirstOrDefault(),new Thickness(8,7,8,7));

                            this._recipeId = _recipe.Id;

                            LoadListTopAsync();

                            // LoadDataAsync queues its collection and property updates on the main
                            // thread itself, which is why it can be called from this background
                            // continuation.
                            LoadDataAsync(false);
                        }
                    }
                }

                // Reached on every outcome, including failures and empty results.
                IsBusy = false;
            }).ConfigureAwait(false);
        }


        public bool IsVideoReadyToPlay
        {
            get => _isVideoReadyToPlay;
            set => SetProperty(ref _isVideoReadyToPlay, value);
        }

        /// <summary>
        /// Callbacks set by the view: ExecuteRecipeTapCommand invokes StopVideo before swapping
        /// recipes and ScrollTop after, and both are skipped when unset.
        /// </summary>
        public Action StopVideo { get; set; }
        public Action ScrollTop { get; set; }

        private string _comment = "";
        /// <summary>
        /// Text bound to the comment entry. ExecuteAddCommentTapCommand clears it when sending and
        /// puts it back only if the send throws.
        /// </summary>
        public string Comment
        {
            get => _comment;
            set => SetProperty(ref _comment, value);
        }



        //Rating

        private string _rating = "0.0";
        /// <summary>
        /// Average rating as text: "0" when missing or negative, one decimal below 5, no decimals
        /// at 5 or above.
        /// </summary>
        public string Rating
        {
            get => _rating;
            set => SetProperty(ref _rating, value);
        }
        public int RatingStars
        {
            get => _ratingStars;
            set => SetProperty(ref _ratingStars, value);
        }



        private string _myrating = "0";
        /// <summary>
        /// The current user's own rating as text. ExecuteRateRecipeCommand sets it before the
        /// server answers, LoadExtras sets it from the server, and "0" means none was found.
        /// </summary>
        public string MyRating
        {
            get => _myrating;
            set => SetProperty(ref _myrating, value);
        }

        public VideoState VideoState
        {
            get => _videoState;
            set => SetProperty(ref _videoState, value);
        }

        /// <summary>
        /// Read from settings on each access; this class never raises it as changed.
        /// </summary>
        public bool IsNotGuest => !AppMobileSettings.IsGuestUser;







        /// <summary>
        /// Set only by the constructors; LoadExtras compares the previous recipe's id against it.
        /// </summary>
        private string _recipeId = "";
        //Shortcuts
        public bool HasVideo => !string.IsNullOrWhiteSpace(_recipe?.VideoUrl);

        /// <summary>
        /// The getter has a side effect: every read sets VideoState, to Image when HasVideo is
        /// false and to Loading otherwise, so raising Video in UpdateData also resets the video
        /// state. It returns null when there is no usable URL.
        /// </summary>
        public string Video
        {
            get
            {
                if (!HasVideo)
                {
                    VideoState = VideoState.Image;
                    return null;
                }

                VideoState = VideoState.Loading;
                return _recipe?.VideoUrl;
            }
        }
        /// <summary>
        /// These read straight from _recipe, are null until it is set, and are re-raised by
        /// UpdateData after a recipe change.
        /// </summary>
        public string MainImage => _recipe?.Image;

        public string Name => _recipe?.Name;

        public string Description => _recipe?.Description;

        public string Minutes => _recipe?.Minutes;

        public string Portions => _recipe?.Portions;

        /// <summary>
        /// True once Tags holds at least one item; Tags_CollectionChanged re-raises it.
        /// </summary>
        public bool HasTags => Tags?.Count > 0;

        /// <summary>
        /// Constant true, so anything bound to it does not follow the related list's contents.
        /// </summary>
        public bool HasRelatedRecipes => true;

        // Commands

        public Command OnRecipeTapCommand { get; }

        public Command OnShareCommand { get; }

        public Command OnFavoriteCommand { get; }

        public Command AddCommentCommand { get; }

        /// <summary>
        /// Takes the chosen rating as a string parameter.
        /// </summary>
        public Command RateRecipeCommand { get; }

        /// <summary>
        /// Takes the comment whose text should expand or collapse.
        /// </summary>
        public Command OnShowMoreCommand { get; }

        public Command OnTapTagCommand { get; }

        #region Collection sync issues
        /// <summary>
        /// Each handler re-raises its collection's property name. The RelatedRecipes and Tags
        /// handlers also re-raise their Has flags, so bindings that read derived values update
        /// after any add, remove or clear.
        /// </summary>
        private void RelatedRecipes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(RelatedRecipes));
            OnPropertyChanged(nameof(HasRelatedRecipes));

        }

        private void Comments_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Comments));
        }

        private void Tags_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Tags));
            OnPropertyChanged(nameof(HasTags));
        }

        private void Products_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Products));
        }

        private void Steps_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Steps));
        }

        private void Ingredients_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Ingredients));
        }
        #endregion

        /// <summary>
        /// Raises change for every recipe-derived property after _recipe changes; LoadDataAsync
        /// queues it on the main thread after the collection work.
        /// </summary>
        private void UpdateData()
        {
            OnPropertyChanged(nameof(Video));
            OnPropertyChanged(nameof(HasVideo));
            OnPropertyChanged(nameof(MainImage));
            OnPropertyChanged(nameof(Rating));
            OnPropertyChanged(nameof(MyRating));
            OnPropertyChanged(nameof(Name));
            OnPropertyChanged(nameof(Description));
            OnPropertyChanged(nameof(Minutes));
            OnPropertyChanged(nameof(Portions));

            // Collections should be updated in there
            OnPropertyChanged(nameof(Ingredients));
            OnPropertyChanged(nameof(Steps));
            OnPropertyChanged(nameof(Products));
            OnPropertyChanged(nameof(Tags));
            OnPropertyChanged(nameof(Comments));
            OnPropertyChanged(nameof(RelatedRecipes));
            // Raising Video above already reset VideoState through its getter; this makes bindings
            // read that new value.
            OnPropertyChanged(nameof(VideoState));

            // Play readiness follows video availability, so a recipe with a blank VideoUrl gives
            // false.
            IsVideoReadyToPlay = HasVideo;
        }

        /// <summary>
        /// Shows a related recipe in place instead of navigating: it stops any playing video,
        /// remembers the current recipe, loads the tapped one, then scrolls to the top.
        /// </summary>
        private void ExecuteRecipeTapCommand(Recipe obj)
        {
            StopVideo?.Invoke();

            _prevRecipe = _recipe;

            _recipe = obj;

            // true tells LoadExtras to edit RelatedRecipes in place rather than fetch it again: it
            // drops the tapped card and may add the previous one.
            LoadDataAsync(true);

            ScrollTop?.Invoke();
        }

        /// <summary>
        /// async void command, so errors cannot reach the caller; exceptions from the share sheet
        /// are caught and only their stack trace is written to the console.
        /// </summary>
        private async void ExecuteShareCommand(object obj)
        {
            try
            {
                // Title, link and subject are built from the current recipe's Name and Url.
                await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareTextRequest
                {
                    Title = $"Compartir receta {_recipe?.Name}",
                    Uri = $"https://www.recetas.example/recetas/{_recipe?.Url}",
                    Subject = $"Hoy Toca, mira esta receta {_recipe.Name}"
                });
            }
            catch (Exception e)
            {
                System.Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Guests get a login prompt and nothing else; signed-in users get a popup for choosing or
        /// creating a top list.
        /// </summary>
        private async void ExecuteFavoriteCommand(object obj)
        {
            if (AppMobileSettings.IsGuestUser)
            {
                await AlertManager.LoginOrRegisterMessage("Para agregar esta receta a TU TOP");
                return;
            }

            // Any exception from loading the lists or opening the popup is swallowed, so the tap
            // then does nothing.
            try
            {
                // ReloadTopLists is a shared settings flag that LoadListTopAsync clears after a
                // successful fetch, so lists are refetched here only while it is set.
                if (AppMobileSettings.ReloadTopLists)
                {
                    await LoadListTopAsync();
                }

                
                //Show tops list, for a related card's recipe when its heart passes one
                await Shell.Current.Navigation.PushPopupAsync(new Views.Navigation.Alerts.SelectOrAddTopPopupPage((obj as Recipe ?? _recipe)?.Id, _listTops));
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Posts the entry text as a new comment and shows it locally before the server answers,
        /// removing it again if the post fails. Guests get a login prompt, and without internet a
        /// no-connection alert is shown instead.
        /// </summary>
        private async void ExecuteAddCommentTapCommand(object obj)
        {
            if (AppMobileSettings.IsGuestUser)
            {
                await AlertManager.LoginOrRegisterMessage("Para agregar un comentario");
                return;
            }

            // Whitespace-only text is ignored without any message.
            if (!string.IsNullOrWhiteSpace(Comment))
            {
                if (!App.IsInternetAvailable)
                {
                    await AlertManager.NoInternetAlertAsync(false);
                    return;
                }

                // Declared outside the try so the catch can remove the local entry and restore the
                // typed text.
                string cachedComment = null;
                Comment com = null;
                try
                {
                    // Cached before the bound entry is cleared, so the post still sends what was
                    // typed.
                    cachedComment = Comment;

                    //Clear Entry
                    Comment = "";

                    //Add comment Locally
                    com = new Comment
                    {
                        UserId = AuthFirebaseManager.Instance.CurrentUserId,
                        UserName = AuthFirebaseManager.Instance.CurrentUserDisplayname,
                        UserAvatar = string.IsNullOrWhiteSpace(AuthFirebaseManager.Instance.CurrentUserPhotoUrl) ? "tab_profile_sel" : AuthFirebaseManager.Instance.CurrentUserPhotoUrl,
                        Text = cachedComment,
                        DateTime = DateTime.Now,
                        DateTimeString = DateTime.Now.ToString("dd MMM yyyy", new System.Globalization.CultureInfo("es-MX"))
                    };

                    // Added before the server call so the comment shows at once; its date string
                    // is formatted day-month-year with the es-MX culture.
                    Comments.Add(com);

                    //Post comment

                    var postComment = await SessionManager.Instance.AgregarComentario(_recipe?.Id, cachedComment);

                    // A success shows a thank-you alert and keeps the local entry. A failed
                    // response removes the entry and shows an error, and the typed text stays
                    // cleared.
                    if (postComment.IsSuccess)
                    {
                        await AlertManager.ShowAlert(
                                "¡GRACIAS!",
                                "Gracias por tu comentario, en breve aparecera en está sección",
                                "OK",
                                AlertManager.AlertType.Standard);
                    }
                    else
                    {
                        //Remove comment Locally
                        Comments.Remove(com);

                        await AlertManager.ShowAlert(
                                "Comentario",
                                "No se pudo agregar tu comentario",
                                "Ok",
                                AlertManager.AlertType.Standard);
                    }
                }
                catch (Exception e)
                {
                    //Remove comment Locally
                    Comments.Remove(com);
                    // Only this exception path puts the text back into the entry. If the exception
                    // came before com was built, com is null and Remove finds nothing.
                    Comment = cachedComment;

                    await AlertManager.ShowAlert(
                            "Comentario",
                            "No se pudo agregar tu comentario",
                            "Ok",
                            AlertManager.AlertType.Standard);
                }
            }
        }

        /// <summary>
        /// calif is the chosen rating as text and goes to the server unchanged. Guests get a login
        /// prompt, and nothing is sent when there is no recipe or no internet.
        /// </summary>
        private async void ExecuteRateRecipeCommand(string calif)
        {
            if (AppMobileSettings.IsGuestUser)
            {
                await AlertManager.LoginOrRegisterMessage("Para calificar esta receta,");
            }
            else
            {
                if (_recipe != null)
                {
                    if (!App.IsInternetAvailable)
                    {
                        await AlertManager.NoInternetAlertAsync(false);
                        return;
                    }

                    try
                    {
                        // The token source lives on the Recipe, so a new rating cancels the token
                        // of any rating request for the same recipe that is still running.
                        if (_recipe.RatingCancellationTokenSource != null)
                        {
                            _recipe.RatingCancellationTokenSource.Cancel();
                            _recipe.RatingCancellationTokenSource.TryDispose();
                            _recipe.RatingCancellationTokenSource = null;
                        }
                        _recipe.RatingCancellationTokenSource = new System.Threading.CancellationTokenSource();



                        // The previous value is kept so a failed response can restore it. For
                        // example, with MyRating at "3", tapping "5" shows 5 at once and goes back
                        // to 3 if the server reports failure.
                        var rollback__r = MyRating;

                        MyRating = calif;

                        // If this call throws, the catch below drops the exception and skips the
                        // rollback, so MyRating keeps the value just shown.
                        var res = await SessionManager.Instance.CalificarReceta(_recipe?.Id, calif, _recipe.RatingCancellationTokenSource.Token);

                        if (res.IsSuccess)
                        {
                            MyRating = calif;
                        }
                        else
                        {
                            MyRating = rollback__r;
                        }



                        // The source is released once this request has an answer.
                        _recipe.RatingCancellationTokenSource?.TryDispose();
                        _recipe.RatingCancellationTokenSource = null;
                    }
                    catch (Exception e)
                    {

                    }
                }

            }
        }










        /// <summary>
        /// Toggles whether the comment shows its full text; a null parameter is ignored.
        /// </summary>
        private void ExecuteShowMoreCommentCommand(Comment c)
        {
            if (c != null)
            {

                c.ShowAllText = !c.ShowAllText;

            }
        }

        /// <summary>
        /// Pushes a page of recipes for the tapped tag onto the shell navigation stack.
        /// </summary>
        private async void ExecuteTapTagCommand(string tag)
        {


            await Shell.Current.Navigation.PushAsync(new Views.Navigation.RecipesByTagPage(tag));
        }

        /// <summary>
        /// Replaces _recipe with a fixed sample recipe, including sample lists. It only assigns the
        /// field, so nothing reaches the collections or bindings until LoadDataAsync runs.
        /// </summary>
        private void LoadMockData()
        {
            _recipe = new Recipe
            {
                Name = "HOT TEQUILA SUNRISE",
                Description = "El nombre de esta deliciosa bebida proviene del efecto que consiguen los ingredientes al mezclarse. ¡Te encantará su sabor!",
                Rating = "4",
                FavoriteId = "",
                Minutes = "10",
                Portions = "1",
                Ingredients = new List<IngredientRecipe>
                    {
                        new IngredientRecipe()
                        {
                            // IsFirst and IsLast are set only on the first and last sample
                            // ingredients.
                            Name = "½ lata de 8 verduras de limón picante",
                            IsFirst = true
                        },
                        new IngredientRecipe()
                        {
                            Name = "3 oz de agua mineral"
                        },
                        new IngredientRecipe()
                        {
                            Name = "3 oz Jugo de piña"
                        },
                        new IngredientRecipe()
                        {
                            Name = "1 oz de tequila"
                        },
                        new IngredientRecipe()
                        {
                            Name = "Sal al gusto"
                        },
                        new IngredientRecipe()
                        {
                            Name = "Pimienta McCormick al gusto"
                        },
                        new IngredientRecipe()
                        {
                            Name = "Hielo al gusto",
                            IsLast = true
                        }
                    },
                Steps = new List<StepRecipe>
                    {
                        new StepRecipe
                        {
                            // Step numbers are kept as strings.
                            Number = "1",
                            Description = "En un shaker con hielo agregamos jugo de naranja, tequila, agua mineral, 8 verduras de limón picante, sal y pimienta."
                        },
                        new StepRecipe
                        {
                            Number = "2",
                            Description = "Mezclamos y servimos."
                        }
                    },
                Products = new List<Products>
                    {
                        new Products
                        {
                            Name = "Pimienta McCormick",
                            Image = "https://storage.example/publicresources/hoy-toca/productos/pimienta_gourmet.jpg"
                        },
                        new Products
                        {
                            Name = "Jugo 8 Verduras de limón Picante",
                            Image = "https://storage.example/publicresources/hoy-toca/recetas/foto-receta/8%20verduras%20picante%20limon%20335ml.jpg"
                        }
                    },
                RelatedRecipes = new List<Recipe>{
                        new Recipe
                        {
                            Name = "TINGA DE POLLO",
                            Image = "https://storage.example/publicresources/hoy-toca/recetas/2_Tinga_Pollo.jpg",
                            Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.",
                            Minutes = "40",
                        },
                        new Recipe
                        {
                            Name = "MOLEQUILES",
                            Image = "https://storage.example/publicresources/hoy-toca/recetas/foto-receta/Molequiles%20(1).png",
                            Description = "¡Esta receta es la combinación perfecta entre rico y fácil!",
                            Minutes = "35",
                        },
                        new Recipe
                        {
                            Name = "TINGA DE POLLO",
                            Image = "https://storage.example/publicresources/hoy-toca/recetas/2_Tinga_Pollo.jpg",
                            Description = "Descubre cómo hacemos este clásico indispensable para la taquiza familiar.",
                            Minutes = "40",
                        },
                        new Recipe
                        {
                            Name = "MOLEQUILES",
                            Image = "https://storage.example/publicresources/hoy-toca/recetas/foto-receta/Molequiles%20(1).png",
                            Description = "¡Esta receta es la combinación perfecta entre rico y fácil!",
                            Minutes = "35",
                        }
                    },
                Comments = new List<Comment>
                    {
                        new Comment
                        {
                            UserName = "Marta Ruiz",
                            DateTimeString = "28 Ago 2020",
                            Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed eiusmod tempor incidunt ut labore et dolore magna aliqua.",
                            UserAvatar = "avatar1"
                        },
                        new Comment
                        {
                            UserName = "Pablo Soto",
                            DateTimeString = "16 Sep 2020",
                            Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed eiusmod tempor incidunt ut labore et dolore magna aliqua.",
                            UserAvatar = "avatar2"
                        },
                        new Comment
                        {
                            UserName = "Lucía Vega",
                            DateTimeString = "18 Sep 2020",
                            Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit, sed eiusmod tempor incidunt ut labore et dolore magna aliqua.",
                            UserAvatar = "avatar3"
                        }
                    },
                Tags = new List<string>
                    {
                        "Mexicana",
                        "Temporada",
                        "Lorem ipsum",
                        "McCormick"
                    }
            };
        }

        /// <summary>
        /// Runs only with internet and empties the cached lists first. A failed request therefore
        /// leaves the cache empty and ReloadTopLists unchanged, while a success with no lists
        /// leaves it empty but clears the flag.
        /// </summary>
        private async Task LoadListTopAsync()
        {//Load tops
            if (App.IsInternetAvailable)
            {
                _listTops?.Clear();
                var respTops = await SessionManager.Instance.ListasTop();
                if (respTops.IsSuccess)
                {
                    // A missing or empty Data keeps the just-emptied list.
                    if (respTops.SuccessResponse?.Data?.Count > 0)
                    {
                        this._listTops = respTops.SuccessResponse?.Data;
                    }

                    // Cleared on any success response, even one with no lists.
                    AppMobileSettings.ReloadTopLists = false;
                }


            }
        }

        /// <summary>
        /// Runs synchronously despite its name. It parses the rating, queues the clearing and
        /// refilling of five collections and then UpdateData on the main thread, and finally starts
        /// LoadExtras. reloadFromNov is only passed through to LoadExtras.
        /// </summary>
        private void LoadDataAsync(bool reloadFromNov = false)
        {


            double rating;

            // Invariant culture makes a value such as "4.5" parse the same under any device
            // locale; a null or unparsable value takes the else branch and shows 0.
            if (double.TryParse(_recipe?.Rating, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out rating))
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Worked cases: -1 gives "0" and 0 stars; 5 gives "5" and 5 stars; 7.2 gives
                    // "7" and 5 stars; 3.76 gives "3.8" and 3 stars, since the int cast truncates.
                    if (rating < 0)
                    {
                        Rating = "0";
                        this.RatingStars = 0;
                    }
                    else if (rating >= 5)
                    {
                        Rating = rating.ToString("F0", System.Globalization.CultureInfo.InvariantCulture);
                        this.RatingStars = 5;
                    }
                    else
                    {
                        Rating = rating.ToString("F1", System.Globalization.CultureInfo.InvariantCulture);
                        this.RatingStars = (int)rating;
                    }
                });
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Rating = "0";
                    this.RatingStars = 0;
                });
            }


            // With no recipe the collections keep their old contents and UpdateData is not queued,
            // but LoadExtras still runs.
            if (_recipe != null)
            {

                try
                {
                    // The clear is queued before the adds, and queued main-thread work runs in
                    // order, so the list ends up holding the recipe's items.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Ingredients?.Clear();
                    });

                    if (_recipe?.Ingredients?.Count > 0)
                    {
                        foreach (var ing in _recipe?.Ingredients)
                        {
                            // Each item is added in its own queued call; the foreach variable is
                            // fresh per iteration, so each lambda adds its own item.
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Ingredients.Add(ing);
                            });


                        }
                    }
                }
                catch (Exception e)
                {

                }

                // Each collection has its own try, so an error in one does not stop the others
                // from loading.
                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Steps?.Clear();
                    });

                    if (_recipe?.Steps?.Count > 0)
                    {
                        foreach (var step in _recipe?.Steps)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Steps.Add(step);
                            });


                        }
                    }
                }
                catch (Exception e)
                {

                }

                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Products?.Clear();
                    });

                    if (_recipe?.Products?.Count > 0)
                    {
                        foreach (var prod in _recipe?.Products)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Products.Add(prod);
                            });


                        }
                    }
                }
                catch (Exception e)
                {

                }

                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Tags?.Clear();
                    });

                    if (_recipe?.Tags?.Count > 0)
                    {
                        foreach (var tag in _recipe?.Tags)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Tags.Add(tag);
                            });


                        }
                    }
                }
                catch (Exception e)
                {

                }

                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        Comments?.Clear();
                    });

                    // LoadExtras also empties Comments and refills it from the server response.
                    if (_recipe?.Comments?.Count > 0)
                    {
                        foreach (var com in _recipe?.Comments)
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Comments.Add(com);
                            });


                        }
                    }
                }
                catch (Exception e)
                {

                }

                // Queued after all collection work, so bindings re-read the recipe's properties
                // once the lists are rebuilt.
                Device.BeginInvokeOnMainThread(() =>
                {
                    UpdateData();
                });
            }


            // Load extra data
            LoadExtras(reloadFromNov);
        }

        /// <summary>
        /// Starts requests without awaiting them: the user's rating, the server comments, and
        /// either a fresh related list or an in-place edit of it. Each continuation gets a token
        /// that cancels after 8 seconds, so a request that has not finished by then has its
        /// continuation cancelled and its result never applied.
        /// </summary>
        private void LoadExtras(bool reloadFromNov = false)
        {
            //Get rate
            SessionManager.Instance.GetCalificacionReceta(_recipe?.Id).ContinueWith(t =>
            {
                // Only a finished, non-faulted result is used; a non-success or empty response
                // shows "0".
                if (!t.IsCanceled && !t.IsFaulted)
                {
                    if (t.IsCompleted)
                    {
                        if (t.Result?.IsSuccess ?? false)
                        {
                            if ((t.Result?.SuccessResponse?.Data?.Count ?? 0) > 0)
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    // The first returned rating entry is taken as the user's
                                    // rating.
                                    MyRating = t.Result?.SuccessResponse?.Data?.FirstOrDefault().Calificacion;
                                });
                            }
                            else
                            {
                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    MyRating = "0";
                                });
                            }
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                MyRating = "0";
                            });
                        }
                    }
                }

            }, new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(8)).Token);


            // Get comments
            Device.InvokeOnMainThreadAsync(() =>
            {
                Comments.Clear();
            });


            // Server comments replace the list; each one is added in its own main-thread call as
            // the loop runs.
            SessionManager.Instance.Comentarios(_recipe?.Id)
            

                .ContinueWith(t =>
            {
                if (!t.IsCanceled && !t.IsFaulted)
                {
                    if (t.IsCompleted)
                    {
                        var respo = t.Result;
                        if (respo.IsSuccess)
                        {
                            if ((respo.SuccessResponse?.Data?.Count ?? 0) > 0)
                            {
                                foreach (var resComm in respo.SuccessResponse.Data)
                                {
                                    // CreatedOn is parsed with the device culture; if parsing
                                    // fails, realDate stays DateTime.MinValue and that date is
                                    // shown.
                                    var result = DateTime.TryParse(resComm.CreatedOn, out var realDate);
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        // A blank user image falls back to the same default avatar
                                        // used for locally added comments.
                                        Comments.Add(new Comment
                                        {
                                            UserId = resComm.UserUid,
                                            UserName = resComm.UserName,
                                            UserAvatar = string.IsNullOrWhiteSpace(resComm.UserImage) ?"tab_profile_sel":resComm.UserImage,
                                            Text = resComm.Comentario,
                                            DateTime = realDate,
                                            DateTimeString = realDate.ToString("dd MMM yyyy", new System.Globalization.CultureInfo("es-MX"))
                                        });
                                    });
                                }
                            }


                        }
                    }
                }

            }, new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(8)).Token);





            // After a related-recipe tap the list is edited instead of refetched. The tapped card
            // is removed, and the previous recipe is appended unless it is the recipe the page was
            // opened with. Trace: opened on A, tapping B gives prev A, which equals _recipeId, so
            // only B is removed; tapping C next gives prev B, so C is removed and B is appended.
            if (reloadFromNov)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // _recipe here is the tapped card's own object, so Remove finds it in the
                    // list.
                    RelatedRecipes?.Remove(_recipe);
                });

                if (_prevRecipe.Id != _recipeId)
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        RelatedRecipes?.Add(_prevRecipe);
                    });

                }
            }
            else
            {



                //Load novedades(RelatedRecipes)
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A fresh load starts the related list empty, then adds results as the request
                    // answers.
                    RelatedRecipes?.Clear();
                });


                SessionManager.Instance.Novedades().ContinueWith(t =>
                {
                    if (!t.IsCanceled && !t.IsFaulted)
                    {
                        if (t.IsCompleted)
                        {
                            var respo = t.Result;
                        if (respo.IsSuccess)
                        {
                            if ((respo.SuccessResponse?.Count ?? 0) > 0)
                            {
                                foreach (var recItem in respo.SuccessResponse)
                                {
                                    // The recipe being shown is left out of its own related list
                                    // by id.
                                    if (recItem.Id != _recipe.Id)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            // Every card gets a left padding of 16; the first and
                                            // last cards are adjusted below.
                                            RelatedRecipes.Add(Recipe.FromRecipeModel(recItem, new Thickness(16, 0, 0, 0)));
                                        });
                                    }
                                }

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    try
                                    {
                                        // The outer cards get 19 at the list's ends: three cards
                                        // become (19,0,0,0), (16,0,0,0) and (16,0,19,0), and a
                                        // single card gets (19,0,19,0). If every result was the
                                        // current recipe the list is empty, First throws, and the
                                        // catch ignores it.
                                        RelatedRecipes.First().Padding = new Thickness(19, 0, 0, 0);
                                        RelatedRecipes.Last().Padding = new Thickness(RelatedRecipes.Last().Padding.Left, 0, 19, 0);
                                    }
                                    catch
                                    {

                                    }
                                });
                            }
                        }
                        }
                    }

                }, new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(8)).Token);








            }
        }

       
    }
}
