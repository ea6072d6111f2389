/*
 * Backs a popup that adds a recipe to a user's top lists. The constructor turns the given list
 * models into selectable ListTop rows and sets the prompt text and the list height. The user can
 * toggle rows, or delete a list after confirming. Saving checks connectivity and closes the popup
 * before any request. After that, a typed hashtag creates a new list that gets the recipe. Without
 * one, the first selected row gets it. With neither, the recipe goes to favorites unless it is
 * already there.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caldeno.Helpers;
using Caldeno.Models;
using Caldeno.Resx;
using LanbeLia.Helpers;
using LanbeLia.Models;
using LanbeLia.Models.Api;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Caldeno.ViewModels
{
    public class SelectOrAddListTopViewModel : BaseViewModel
    {

        #region Fields
        /// <summary>
        /// Source models. They are read once by LoadListAsync and are not changed afterwards.
        /// </summary>
        List<ListTopModel> _listTops;
        string _recipeid = "";
        string _hashtag = "";
        double _heightList = 100;
        /// <summary>
        /// Starts on the text for having no lists; LoadListAsync switches it when lists exist.
        /// </summary>
        string _addOrSelectText = AppResources.AddTopAlertText;
        #endregion

        #region Propiertis
        public ObservableCollection<ListTop> List { get; } = new ObservableCollection<ListTop>();
        public SelectOrAddListTopViewModel(string recipeid, List<ListTopModel> listTops)
        {
            _recipeid = recipeid;
            _listTops = listTops;
            List.CollectionChanged += List_CollectionChanged;
            OnSelectCommand = new Command<ListTop>(ExecuteSelectCommand);
            OnRemoveCommand = new Command<ListTop>(ExecuteRemoveCommand);
            OnSaveCommand = new Command(ExecuteSaveCommand);
            // Runs synchronously despite its name, so List, AddOrSelectText and HeightList are set
            // before the constructor returns.
            LoadListAsync();
        }

        public string Hashtag
        {
            get => _hashtag;
            set => SetProperty(ref _hashtag, value);
        }
        public double HeightList
        {
            get => _heightList;
            set => SetProperty(ref _heightList, value);
        }
        public string AddOrSelectText
        {
            get => _addOrSelectText;
            set => SetProperty(ref _addOrSelectText, value);
        }

        /// <summary>
        /// Fixed row height used by LoadListAsync to size the list.
        /// </summary>
        public double RowHeight => 26;
        #endregion

        #region Icomands
        public Command OnSelectCommand { get; }
        public Command OnRemoveCommand { get; }
        public Command OnSaveCommand { get; }

        #endregion

        #region Events
        void List_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(List));
        }
        #endregion
        #region metodos

        void ExecuteSelectCommand(ListTop listTop)
        {
            // Rows toggle on their own, so several can be selected, but ExecuteSaveCommand uses
            // only the first selected one.
            listTop.IsSelected = !listTop.IsSelected;
        }

        async void ExecuteRemoveCommand(ListTop listTop)
        {
            try
            {
                // Connectivity is checked only after the user confirms. Declining does nothing.
                if(await Shell.Current.DisplayAlert("Quitar Lista Top", "Seguro que quieres eliminar la lista", "Ok", "Cancelar"))
                {
                    if (!App.IsInternetAvailable)
                    {
                        await AlertManager.NoInternetAlertAsync(false);
                        return;
                    }
                    // The row is removed before the server call and put back at the end of List if
                    // the call reports failure.
                    List.Remove(listTop);
                    var r = await SessionManager.Instance.EliminarListaTop(listTop.Id);
                    if (!r.IsSuccess)
                    {
                        List.Add(listTop);
                    }
                }

            }
            catch (Exception)
            {

            }
        }

        async void ExecuteSaveCommand(object obj)
        {
            // Checked before the popup is closed, so the no-internet alert appears while the popup
            // is still open.
            if (!App.IsInternetAvailable)
            {
                await AlertManager.NoInternetAlertAsync(false);
                return;
            }
            await Shell.Current.Navigation.PopPopupAsync();
            try
            {
                string _listid = "";
                Response<Caldeno.Models.Api.CrearListaTopResponse, ErrorResponse> response = null;

                // The hashtag wins over selection. If text is typed and rows are also selected, a
                // new list is created and the selected rows are ignored.
                if (!string.IsNullOrWhiteSpace(Hashtag) || List.Any(t => t.IsSelected))
                {
                    if (string.IsNullOrWhiteSpace(Hashtag))
                    {
                        _listid = List?.FirstOrDefault(t => t.IsSelected)?.Id;
                    }
                    else
                    {
                        response = await SessionManager.Instance.CrearListaTop(Hashtag);
                        if (response != null && response.IsSuccess)
                        {
                            _listid = response.SuccessResponse?.Data?.Id;
                            // Set only when creation succeeds, so other screens reload top lists
                            // only after a real change.
                            AppMobileSettings.ReloadTopLists = true;
                        }
                    }

                    // If creation failed or returned no id, nothing more happens and no alert is
                    // shown.
                    if (!string.IsNullOrWhiteSpace(_listid))
                    {
                        var rr = await SessionManager.Instance.AgregarRecetaAListaTop(_listid, _recipeid);
                        if (!rr.IsSuccess)
                        {
                            await AlertManager.ShowAlert("Favorito", "Lo sentimos, no se pudo agregar a TÚ TOP, por favor, intentelo de nuevo.", "Ok", AlertManager.AlertType.Standard);
                            return;
                        }

                        // The favorites held by App are refreshed after a successful add, whether
                        // the target list is new or existing.
                        App.UpdateFavs(await SessionManager.Instance.Favoritos());
                    }
                }
                else // si no se ha seleccionado categoria y no hay texto se envia la receta a fav
                {
                    // A recipe already in App.Favs causes no request and no message.
                    if (!App.Favs.Any(f => f.Id == _recipeid))
                    {
                        var r = await SessionManager.Instance.AgregarFav(_recipeid);
                        if (!r.IsSuccess)
                        {
                            await AlertManager.ShowAlert("Favorito", "Lo sentimos, no se pudo agregar a TÚ TOP, por favor, intentelo de nuevo.", "Ok", AlertManager.AlertType.Standard);
                            return;
                        }

                        App.UpdateFavs(await SessionManager.Instance.Favoritos());
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        void LoadListAsync()
        {
            try
            {
                List?.Clear();
                if (_listTops?.Count > 0)
                {
                    AddOrSelectText = AppResources.AddOrSelectTopAlertText;
                    foreach (var t in _listTops)
                        List.Add(new ListTop { Id = t.Id, Name = t.Nombre, IsSelected = false });

                    // The height is capped at 20 rows. For example, 5 lists give 5 × 26 = 130, and
                    // 30 lists give 20 × 26 = 520.
                    HeightList = List.Count > 20 ? (20 * RowHeight) : (RowHeight * List.Count);
            }   
                else
                {
                    AddOrSelectText = AppResources.AddTopAlertText;
                    // With no lists the list area collapses to 0, and only the hashtag entry is
                    // left for creating a list.
                    HeightList = 0;
                }
            }
            catch (Exception)
            {
                
            }
        }
        #endregion
    }
}
