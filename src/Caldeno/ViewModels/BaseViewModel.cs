/*
 * Common base for the app's view models. It implements property-change notification, shows and
 * hides a modal loading page as IsBusy changes, and supplies shared back-navigation and
 * favorite-toggle commands. Setters go through SetProperty, so notifications fire only on real
 * changes, and IsBusy relies on this to call StartHud or StopHud once per transition. The loading
 * page is kept in the static App.LoadingPage and shared by every view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using Caldeno.Models;
using Caldeno.Views;
using Xamarin.Forms;
using FFImageLoading;
using System.Linq;
using Caldeno.Models.Api;
using LanbeLia.Models;
using LanbeLia.Services;

namespace Caldeno.ViewModels
{
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        #region Fields

        private string _Title;
        private string _pageName;
        private string _SubTitle;
        private bool _isBusy = false;
        private Page _loadingBox;

        #endregion

        #region Other
        public System.EventHandler DismmisBusy { get; set; }

        #endregion

        #region Command

        /// <summary>
        /// Creating the commands here gives every subclass the same set. OnGoBackCommand pops a
        /// modal page, while OnTapBackCommand pops the regular navigation stack.
        /// </summary>
        protected BaseViewModel()
        {
            OnFavoriteCommand = new Command<Recipe>(ExecuteFavoriteCommand);
            OnGoBackCommand = new Command(ExecuteGoBackModalCommand);
            OnTapBackCommand = new Command(ExecuteGoBackCommand);
        }

        #endregion

        #region Property
        public Command OnFavoriteCommand { get; internal set; }

        public virtual Command OnGoBackCommand { get; internal set; }

        public Command OnTapBackCommand { get; internal set; }
        #endregion

        #region Methods

        /// <summary>
        /// Clears Title each time the page appears, so an override that sets a title must do so
        /// after calling the base.
        /// </summary>
        public virtual void OnAppearing()
        {
            Title = string.Empty;
        }

        public virtual void OnDisappearing()
        {
        }



        /// <summary>
        /// Unlike the other properties, Title raises PropertyChanged on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public string Title
        {
            get => _Title;
            set
            {
                _Title = value;
                OnPropertyChanged();
            }
        }

        public string PageName
        {
            get => _pageName;
            set => SetProperty(ref _pageName, value);
        }

        public virtual bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Only an actual change triggers the HUD, so setting IsBusy to true twice pushes
                // the loading page once.
                if (SetProperty(ref _isBusy, value))
                {
                    if (IsBusy)
                        StartHud();
                    else
                        StopHud();
                }
            }
        }

        public string Subtitle { get => _SubTitle; set => SetProperty(ref _SubTitle, value); }

        #endregion

        #region INotifyPropertyChanged Impl

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] String propertyName = null)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Returns false and leaves everything untouched when the new value equals the stored one
        /// under the type's default comparer. Otherwise it stores the value, runs onChanged, then
        /// raises PropertyChanged with the caller's property name, in that order.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #endregion

        private async void ExecuteGoBackModalCommand()
        {

            await Device.InvokeOnMainThreadAsync(async () =>
            {
                return await Shell.Current.Navigation.PopModalAsync();
            });
        }

        public virtual bool OnBackButtonPressed()
        {
            return false;
        }

        /// <summary>
        /// Creates the shared loading page on first use. It pushes the page modally only when no
        /// LoadingPage is already on the modal stack, and swallows any exception raised during the
        /// push.
        /// </summary>
        public async void StartHud()
        {
            try
            {
                if (App.LoadingPage == null)
                    App.LoadingPage = new LoadingPage();

                if (!Shell.Current.Navigation.ModalStack.Any((Page p) => p is LoadingPage))
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.Navigation.PushModalAsync(App.LoadingPage);
                        return;
                    });
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// PopModalAsync removes whichever modal page is on top, which is the loading page only if
        /// nothing was pushed over it. App.LoadingPage is cleared even after an exception, so
        /// StartHud builds a fresh page next time.
        /// </summary>
        public async void StopHud()
        {
            try
            {
                if (App.LoadingPage == null) return;
                if (Shell.Current.Navigation.ModalStack.Any((Page p) => p is LoadingPage))
                {
                    await Device.InvokeOnMainThreadAsync(async () =>
                    {
                        return await Shell.Current.Navigation.PopModalAsync();
                    });
                }
            }
            catch (Exception e)
            {

            }
            App.LoadingPage = null;
        }

        public virtual void IconNotificationBadge(int value)
        {
        }

        public virtual async void ExecuteGoBackCommand(object obj)
        {
            await Device.InvokeOnMainThreadAsync(async () =>
            {
                return await Shell.Current.Navigation.PopAsync();
            });
        }

        /// <summary>
        /// Cancels and disposes any earlier in-flight request for the same recipe before setting a
        /// fresh token source. FavoriteId acts as a state marker: "-1" while an add is pending,
        /// empty when the recipe is not a favorite, and the server id once it has been added.
        /// </summary>
        public virtual async void ExecuteFavoriteCommand(Recipe recipe)
        {
            try
            {
                if (recipe != null)
                {
                    if (recipe.FavCancellationTokenSource != null)
                    {
                        recipe.FavCancellationTokenSource.Cancel();
                        recipe.FavCancellationTokenSource.TryDispose();
                        recipe.FavCancellationTokenSource = null;
                    }

                    recipe.FavCancellationTokenSource = new CancellationTokenSource();

                    if (recipe.IsFavorite)
                    {
                        // The id is cleared before the request and restored only if the removal
                        // fails. A favId of "-1" (an add still pending) or a blank one skips the
                        // server call and leaves FavoriteId empty.
                        string favId = recipe.FavoriteId;
                        recipe.FavoriteId = "";

                        if (favId != "-1" && !string.IsNullOrWhiteSpace(favId))
                        {
                            var result = await SessionManager.Instance.EliminarFav(favId, recipe.FavCancellationTokenSource.Token);
                            if (result.IsSuccess)
                            {
                                recipe.FavoriteId = "";

                                var fav = App.Favs.FirstOrDefault(r => r.Id == recipe.Id);

                                if(fav != null)
                                {
                                    App.Favs.Remove(fav);
                                }
                            }
                            else
                            {
                                recipe.FavoriteId = favId;
                            }
                        }
                    }
                    else
                    {
                        // Marks the add as pending. On success the id from the response replaces
                        // the marker, or null if the response carries no data; on failure it is
                        // reset to empty.
                        recipe.FavoriteId = "-1";

                        Response<AgregarFavoritoResponse, ErrorResponse> result = await SessionManager.Instance.AgregarFav(recipe.Id);
                        if (result.IsSuccess)
                        {
                            recipe.FavoriteId = result.SuccessResponse?.Data?.Id;
                            App.Favs.Add(recipe);
                        }
                        else
                        {
                            recipe.FavoriteId = "";
                        }
                    }

                    // Reached only when no exception occurs; otherwise the source stays on the
                    // recipe until the next toggle cancels it.
                    recipe.FavCancellationTokenSource.TryDispose();
                    recipe.FavCancellationTokenSource = null;
                }
            }
            catch (Exception)
            {


            }
        }
    }
}
