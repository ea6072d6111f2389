/*
 * Backs a tip detail screen: it holds the displayed tip, splits its content into two text blocks,
 * sizes images from the screen width, and fills two bound collections with other tips and with
 * recipes. The constructor wires the commands and calls LoadDataAsync. LoadDataAsync posts the
 * average rating to the UI thread, then on a background task asks SessionManager for the user's
 * own rating, favorites, tips and recipes, and posts every UI change back through
 * Device.BeginInvokeOnMainThread. Tapping another tip swaps it with the current one, clears the
 * text halves and reloads. A rating is shown at once and rolled back if the server rejects it.
 */
using FFImageLoading;
using Caldeno.Helpers;
using LanbeLia.Helpers;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.ViewModels
{
    public class TipDetailsViewModel : BaseViewModel
    {
        /// <summary>
        /// Height divisors for the two image kinds: HeightBannerImage and HeightImage divide a
        /// width by these.
        /// </summary>
        private const double SizeBannerImage = 2.66796875;
        private const double SizeImage = 1.6594005823135376d;
        /// <summary>
        /// Set while the background part of LoadDataAsync runs, so a second call that arrives
        /// meanwhile returns at once. It is cleared as soon as the requests have been started, not
        /// when their continuations finish.
        /// </summary>
        private bool _loadingData;

        /// <summary>
        /// OnAppearing reloads only while this is false; the constructor has already started the
        /// first load.
        /// </summary>
        private bool _isFirstLoad = true;

        private Models.Tip _tip;

        /// <summary>
        /// Cached halves of the tip content. An empty value makes the matching property getter
        /// rebuild them through CheckText.
        /// </summary>
        private string _textPart1 = "";

        private string _textPart2 = "";

        private int _ratingStars;

        /// <summary>
        /// Other tips shown beside the current one. It is filled on the UI thread by LoadDataAsync,
        /// and ExecuteTipTapCommand swaps entries in and out.
        /// </summary>
        public ObservableCollection<Models.Tip> Tips { get; } = new ObservableCollection<Models.Tip>();

        public ObservableCollection<Models.Recipe> Recipes { get; } = new ObservableCollection<Models.Recipe>();

        /// <summary>
        /// Caller-supplied list of tips. When it is null or empty, LoadDataAsync fetches tips from
        /// the server instead.
        /// </summary>
        private readonly List<Models.Tip> _tips;

        private int _positionTips;

        /// <summary>
        /// Display text for the average rating and the user's own rating. Both start at zero until
        /// LoadDataAsync posts real values.
        /// </summary>
        private string _rating = "0.0";
        private string _myrating = "0";

        public TipDetailsViewModel(Models.Tip tip, List<Models.Tip> tips = null)
        {
            Tip = tip;

            _tips = tips;

            // Any change to either collection also raises PropertyChanged for the collection
            // property itself, so bindings that watch the property are refreshed too.
            Tips.CollectionChanged += Tips_CollectionChanged;
            Recipes.CollectionChanged += Recipes_CollectionChanged;

            OnLeftCommand = new Command(ExecuteLeftCommand);
            OnRightCommand = new Command(ExecuteRightCommand);

            OnTipTapCommand = new Command<Models.Tip>(ExecuteTipTapCommand);
            OnRecipeTapCommand = new Command<Models.Recipe>(ExecuteRecipeTapCommand);

            OnShareCommand = new Command(ExecuteShareCommand);
            OnFavoriteTipCommand = new Command(ExecuteFavoriteCommand);

            RateTipCommand = new Command<string>(ExecuteRateCommand);

            // Not awaited: the rating is posted right away, and the network work continues on a
            // background task.
            LoadDataAsync();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();

            // A reload brings the rating, the user's rating and the lists up to date after
            // returning from another page.
            if (!_isFirstLoad)
            {
                LoadDataAsync();
            }
        }

        #region -- Public properties --

        public Models.Tip Tip
        {
            get => _tip;
            set => SetProperty(ref _tip, value);
        }

        /// <summary>
        /// Index of the visible item in Tips, moved by the left and right commands.
        /// </summary>
        public int PositionTips
        {
            get => _positionTips;
            set => SetProperty(ref _positionTips, value);
        }

        public string Rating
        {
            get => _rating;
            set => SetProperty(ref _rating, value);
        }

        /// <summary>
        /// Whole number of stars, kept from 0 to 5 by LoadDataAsync.
        /// </summary>
        public int RatingStars
        {
            get => _ratingStars;
            set => SetProperty(ref _ratingStars, value);
        }

        public string MyRating
        {
            get => _myrating;
            set => SetProperty(ref _myrating, value);
        }

        /// <summary>
        /// Computed lazily, so the split happens only when the view first reads the text, or again
        /// after ExecuteTipTapCommand empties the cache.
        /// </summary>
        public string TextPart1
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_textPart1))
                {
                    CheckText();
                }

                return _textPart1;
            }
        }

        public string TextPart2
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_textPart2))
                {
                    CheckText();
                }

                return _textPart2;
            }
        }

        /// <summary>
        /// Set by the view; ExecuteTipTapCommand calls it after changing tips. It is skipped when
        /// null.
        /// </summary>
        public Action ScrollToTop { get; set; }

        /// <summary>
        /// Screen pixels divided by density give the width in device-independent units, minus 26.
        /// For example, 1080 px at density 2.625 gives 411.4, so this is 385.4, and HeightImage is
        /// 385.4 / 1.6594 ≈ 232.3.
        /// </summary>
        public double WidthImage => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density - 26;

        public double HeightImage => WidthImage / SizeImage;

        /// <summary>
        /// Full screen width in device-independent units. With the same 411.4 wide screen,
        /// HeightBannerImage is 411.4 / 2.66796875 ≈ 154.2.
        /// </summary>
        public double WidthBannerImage => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density;

        public double HeightBannerImage => WidthBannerImage / SizeBannerImage;

        #endregion

        #region -- Public Commands --

        public Command OnLeftCommand { get; }

        public Command OnRightCommand { get; }

        public Command OnTipTapCommand { get; }

        public Command OnRecipeTapCommand { get; }

        public Command OnShareCommand { get; }

        public Command OnFavoriteTipCommand { get; }

        public Command RateTipCommand { get; }

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Bridges collection events to property notifications; see the constructor.
        /// </summary>
        private void Tips_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Tips));
        }

        private void Recipes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Recipes));
        }

        /// <summary>
        /// Stops at the last index. With four tips, a press at position 3 leaves it at 3.
        /// </summary>
        private void ExecuteRightCommand(object obj)
        {
            if (PositionTips < Tips.Count - 1)
            {
                PositionTips += 1;
            }
        }

        /// <summary>
        /// Stops at zero, so the position never becomes negative.
        /// </summary>
        private void ExecuteLeftCommand(object obj)
        {
            if (PositionTips > 0)
            {
                PositionTips -= 1;
            }
        }

        /// <summary>
        /// A null recipe from the binding is ignored. Navigation errors are swallowed, so a failed
        /// push leaves the page as it is.
        /// </summary>
        private async void ExecuteRecipeTapCommand(Models.Recipe r)
        {
            if (r == null)
            {
                return;
            }

            try
            {
                await Shell.Current.Navigation.PushAsync(new Views.Navigation.RecipeDetailsPage(r));
            }
            catch (System.Exception) { }
        }

        /// <summary>
        /// The current tip goes into the list, and the tapped one leaves it and becomes current.
        /// The LoadDataAsync call below then rebuilds Tips from its source, leaving out the new
        /// current tip.
        /// </summary>
        private void ExecuteTipTapCommand(Models.Tip t)
        {
            Tips.Add(Tip);

            Tip = t;

            Tips.Remove(t);

            // Emptying the cache and raising change events makes the bound views read the getters
            // again, which re-split the new tip's content.
            _textPart1 = "";
            _textPart2 = "";
            OnPropertyChanged(nameof(TextPart1));
            OnPropertyChanged(nameof(TextPart2));

            // The rating shown and the user's own rating belong to the new tip.
            LoadDataAsync();

            ScrollToTop?.Invoke();
        }

        /// <summary>
        /// Splits the tip content on '\n', dropping empty lines. The first lines.Length / 2 lines
        /// (integer division) go to part 1 and the rest go to part 2. For example, with five lines,
        /// indexes 0 and 1 go to part 1 and indexes 2 to 4 go to part 2. Each line is followed by
        /// two Environment.NewLine values.
        /// </summary>
        private void CheckText()
        {
            var lines = Tip?.Content?.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (lines != null && lines.Length > 1)
            {
                var index = 0;
                foreach (var l in lines)
                {
                    if (index < (lines.Length / 2))
                    {
                        _textPart1 += l + Environment.NewLine + Environment.NewLine;
                    }
                    else
                    {
                        _textPart2 += l + Environment.NewLine + Environment.NewLine;
                    }

                    index++;
                }

                // Removes the last two characters of each half to drop trailing line-break text.
                _textPart1 = _textPart1.Substring(0, _textPart1.Length - 2);
                _textPart2 = _textPart2.Substring(0, _textPart2.Length - 2);
            }
            else
            {
                // A single-line, empty or null content goes entirely to part 1, and part 2 stays
                // empty.
                _textPart1 = Tip?.Content;
            }
        }

        /// <summary>
        /// Guests get a login prompt instead. Without internet, the user gets an alert and nothing
        /// is sent. Otherwise the new value is sent to the server for the current tip.
        /// </summary>
        private async void ExecuteRateCommand(string calif)
        {
            if (AppMobileSettings.IsGuestUser)
            {
                await AlertManager.LoginOrRegisterMessage("Para calificar este Secreto de Chef,");
            }
            else if (this._tip != null)
            {
                if (!App.IsInternetAvailable)
                {
                    await AlertManager.NoInternetAlertAsync(false);
                    return;
                }

                try
                {
                    // A CancellationTokenSource from an earlier, still-pending rating is cancelled
                    // and dropped, so only the newest request keeps a live token.
                    if (this._tip.RatingCancellationTokenSource != null)
                    {
                        this._tip.RatingCancellationTokenSource.Cancel();
                        this._tip.RatingCancellationTokenSource.TryDispose();
                        this._tip.RatingCancellationTokenSource = null;
                    }

                    this._tip.RatingCancellationTokenSource = new CancellationTokenSource();

                    // The previous value is kept so that the rating shown at once can be restored
                    // if the server does not confirm it.
                    var _r = MyRating;
                    MyRating = calif;

                    var response = await SessionManager.Instance.CalificarTip(this._tip?.Id, calif,
                        this._tip.RatingCancellationTokenSource.Token);
                    // On success the new value stays. On failure MyRating goes back to the saved
                    // value: for example, a change from "3" to "5" that the server refuses shows
                    // "3" again.
                    if (response.IsSuccess)
                    {
                        MyRating = calif;
                    }
                    else
                    {
                        MyRating = _r;
                    }

                    // The source is released once this request has finished, so the next rating
                    // starts with no pending source to cancel.
                    this._tip.RatingCancellationTokenSource?.TryDispose();

                    this._tip.RatingCancellationTokenSource = null;
                }
                catch (Exception _)
                {
                }
            }
        }

        /// <summary>
        /// Guests see a login prompt and return. Other users get a popup that receives the current
        /// tip's id.
        /// </summary>
        private async void ExecuteFavoriteCommand(object obj)
        {
            if (AppMobileSettings.IsGuestUser) {
                await AlertManager.LoginOrRegisterMessage("Para agregar este Secreto de CHEF a TUS TIPS");
                return;
            }

            await Shell.Current.Navigation.PushPopupAsync(new Views.Navigation.Alerts.AddToTipsPopupPage(this._tip?.Id), true);
        }

        private async void ExecuteShareCommand(object obj)
        {
            try
            {
                // Shares a link built from the tip's Url, with the title in the subject and dialog
                // title. Failures are only written to the console.
                await Share.RequestAsync(new ShareTextRequest
                {
                    Uri = $"https://www.recetario.example/tips/{Tip?.Url}",
                    Subject = $"Recetario, mira este consejo de chef {Tip.Title}",
                    Title = $"Compartir receta {Tip?.Title}"
                });
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.StackTrace);
            }
        }

        /// <summary>
        /// The rating part runs synchronously on the calling thread and posts its results.
        /// Everything after it runs on a background task started with Task.Run.
        /// </summary>
        private void LoadDataAsync()
        {
            // calificacion
            if (double.TryParse(Tip?.CalificacionPromedio, NumberStyles.Float, CultureInfo.InvariantCulture, out var rating))
            {
                // TryParse and the shown text both use the invariant culture.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Clamps and formats the parsed average. For example, -1 shows "0" with 0
                    // stars; 5.4 shows "5" with 5 stars; 3.7 shows "3.7" with 3 stars, because the
                    // cast to int truncates.
                    if (rating < 0)
                    {
                        Rating = "0";
                        RatingStars = 0;
                    }
                    else if (rating >= 5)
                    {
                        Rating = rating.ToString("F0", CultureInfo.InvariantCulture);
                        RatingStars = 5;
                    }
                    else
                    {
                        Rating = rating.ToString("F1", CultureInfo.InvariantCulture);
                        RatingStars = (int)rating;
                    }
                });
            }
            else
            {
                // A null or non-numeric average shows as "0" with no stars.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Rating = "0";
                    RatingStars = 0;
                });
            }

            // Every change to a bound property or collection below is posted to the main thread,
            // because this code and the ContinueWith callbacks run off it.
            Task.Run(() =>
            {
                // Check and set here, inside the task; see _loadingData for what the flag does and
                // does not cover.
                if (this._loadingData)
                {
                    return;
                }

                this._loadingData = true;
                if (App.IsInternetAvailable)
                {
                    // Each request is chained with ContinueWith and not awaited, so the four
                    // requests run side by side. A cancelled or faulted request is skipped without
                    // any UI change.
                    try
                    {
                        //obtengo
                        SessionManager.Instance.GetCalificacionTip(Tip?.Id).ContinueWith(t =>
                        {
                            if (t.IsCanceled || t.IsFaulted)
                            {
                                return;
                            }

                            if (t.IsCompleted)
                            {
                                // The user's first stored rating is shown. A failed response or an
                                // empty list shows "0".
                                if (t.Result?.IsSuccess ?? false)
                                {
                                    if (t.Result?.SuccessResponse?.Data?.Count > 0)
                                    {
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            MyRating = t.Result?.SuccessResponse?.Data
                                                ?.FirstOrDefault()?.Calificacion;
                                        });
                                    }
                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(() => { MyRating = "0"; });
                                    }
                                }
                                else
                                {
                                    Device.BeginInvokeOnMainThread(() => { MyRating = "0"; });
                                }
                            }
                        });

                        SessionManager.Instance.Favoritos().ContinueWith(t =>
                        {
                            if (t.IsCanceled || t.IsFaulted)
                            {
                                return;
                            }

                            if (t.IsCompleted)
                            {
                                // Favorites are passed to App.UpdateFavs and do not touch this
                                // view model.
                                App.UpdateFavs(t.Result);
                            }
                        });

                        // Without a supplied list, tips come from the server and are converted
                        // with FromTipModel; with one, the supplied objects are added as they are.
                        if (this._tips == null || this._tips?.Count == 0)
                        {
                            SessionManager.Instance.Tips().ContinueWith(t =>
                            {
                                if (t.IsCanceled || t.IsFaulted)
                                {
                                    return;
                                }

                                if (t.IsCompleted)
                                {
                                    var response = t.Result;
                                    if (response.IsSuccess)
                                    {
                                        if (response.SuccessResponse?.Count > 0)
                                        {
                                            // The list is cleared only when the server returns at
                                            // least one tip. An empty or failed response leaves
                                            // the previous items in place.
                                            Device.BeginInvokeOnMainThread(() => { Tips?.Clear(); });
                                            foreach (var tip in response.SuccessResponse)
                                            {
                                                // Tips without an id, and the tip currently shown,
                                                // are left out of the list.
                                                if (string.IsNullOrWhiteSpace(tip?.Id))
                                                    continue;

                                                if (tip?.Id == Tip?.Id)
                                                    continue;

                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    Tips.Add(Models.Tip.FromTipModel(tip));
                                                });
                                            }

                                            // Gives the first card a left margin of 19 and the
                                            // last card a right margin of 19. With a single card
                                            // both refer to the same object, so only the right
                                            // margin remains. The catch handles an empty list,
                                            // where First throws.
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                try
                                                {
                                                    this.Tips.First().Margin = new Thickness(19, 0, 0, 0);
                                                    this.Tips.Last().Margin = new Thickness(0, 0, 19, 0);
                                                }
                                                catch (Exception _) { }
                                            });
                                        }
                                    }
                                }
                            });
                        }
                        else
                        {
                            Device.BeginInvokeOnMainThread(() => { this.Tips?.Clear(); });
                            // Each add is posted separately; the loop itself runs on the
                            // background task.
                            foreach (var t in this._tips)
                            {
                                if (string.IsNullOrWhiteSpace(t?.Id))
                                    continue;

                                if (t?.Id == Tip?.Id)
                                    continue;

                                Device.BeginInvokeOnMainThread(() =>
                                {
                                    Tips.Add(t);
                                });
                            }

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                try
                                {
                                    this.Tips.First().Margin = new Thickness(19, 0, 0, 0);
                                    this.Tips.Last().Margin = new Thickness(0, 0, 19, 0);
                                }
                                catch (Exception _) { }
                            });
                        }


                        // recetas
                        SessionManager.Instance.Novedades().ContinueWith(t =>
                        {
                            // Recipes come from Novedades. Each recipe gets a left margin of 16
                            // through FromRecipeModel.
                            if (t.IsCanceled || t.IsFaulted)
                            {
                                return;
                            }

                            if (t.IsCompleted)
                            {
                                var response = t.Result;
                                if (response.IsSuccess)
                                {
                                    if (response.SuccessResponse?.Count > 0)
                                    {
                                        // As with tips, an empty or failed response keeps the
                                        // recipes already shown.
                                        Device.BeginInvokeOnMainThread(() => { Recipes?.Clear(); });
                                        foreach (var recipe in response.SuccessResponse)
                                        {
                                            Device.BeginInvokeOnMainThread(() =>
                                            {
                                                Recipes.Add(Models.Recipe.FromRecipeModel(recipe,
                                                    new Thickness(16, 0, 0, 0)));
                                            });
                                        }

                                        // Padding on the end items: the first gets 19 on the left,
                                        // and the last keeps 16 on the left and gets 19 on the
                                        // right.
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            try
                                            {
                                                this.Recipes.First().Padding = new Thickness(19, 0, 0, 0);
                                                this.Recipes.Last().Padding = new Thickness(16, 0, 19, 0);
                                            }
                                            catch (Exception _) { }
                                        });
                                    }
                                }
                            }
                        });
                    }
                    catch (Exception _)
                    {
                    }
                }
                else
                {
                    // Offline, only the supplied list is used. Without one, Tips stays empty, and
                    // neither MyRating nor Recipes is refreshed.
                    Device.BeginInvokeOnMainThread(() => { this.Tips?.Clear(); });
                    if (this._tips != null)
                    {
                        foreach (var t in this._tips)
                        {
                            if (string.IsNullOrWhiteSpace(t?.Id))
                                continue;

                            if (t?.Id == Tip?.Id)
                                continue;

                            Device.BeginInvokeOnMainThread(() =>
                            {
                                Tips.Add(t);
                            });
                        }
                    }

                    // Same end margins as the online branches, and the same catch for an empty
                    // list.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        try
                        {
                            this.Tips.First().Margin = new Thickness(19, 0, 0, 0);
                            this.Tips.Last().Margin = new Thickness(0, 0, 19, 0);
                        }
                        catch (Exception _) { }
                    });
                }

                // Cleared right after the requests are started; their continuations may still be
                // running.
                this._loadingData = false;
            });
        }

        #endregion
    }

}
