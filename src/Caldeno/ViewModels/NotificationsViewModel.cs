/*
 * Loads the user's notifications from the session service into an observable collection. It
 * exposes a status and a matching Spanish message that the view can use to show loading, empty,
 * retry or the list. Loading starts in the constructor and runs again through ReloadCommand. Each
 * online load clears the list and refills it only from a successful response. Setting NotifsStatus
 * to a new value recomputes Message, any change to the collection is re-raised as a change of the
 * Notifications property, and the close command pops the top popup page.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Caldeno.Helpers;
using Caldeno.Models;
using LanbeLia.Helpers;
using LanbeLia.Models;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Caldeno.ViewModels
{
    public class NotificationsViewModel : BaseViewModel
    {
        #region private variables
        private ListStatus _listStatus = ListStatus.Loading;
        private string _message = "";
        #endregion
        #region Constructor
        public NotificationsViewModel()
        {
            
            // The handler is attached before the first load so that every item added by
            // LoadDataAsync raises a notice.
            Notifications.CollectionChanged += Notifications_CollectionChanged;
            OnCloseCommand = new Command(ExecuteCloseCommand);
            ReloadCommand = new Command(ExecuteReloadCommand);
            NotifsStatus = ListStatus.Loading;
            // The load is not awaited, so the constructor returns while the request is still
            // running.
            LoadDataAsync();
        }
        #endregion
        #region Properties

        public ListStatus NotifsStatus{
            get{
                return _listStatus;
            }
            set{
                // Message is recomputed only when SetProperty reports that the status actually
                // changed.
                if(SetProperty(ref _listStatus, value))
                {
                    OnMessageChange();
                }
            }
        }
        public string Message{
            get{
                return _message;
            }
            set{
                SetProperty(ref _message, value);
            }
        }

        public ObservableCollection<Notifications> Notifications{get;} = new ObservableCollection<Notifications>();
        public Thickness Margin { get { 
                // Both resources are unboxed as double, so they must be stored as doubles or the
                // cast throws. For example, a NavigationBarHeight of 60 and a TabBarHeight of 50
                // give Thickness(15, 60, 15, 55).
                double statusBarHeight = (double)Application.Current.Resources["NavigationBarHeight"];
                double itemHeight = 5 + (double)Application.Current.Resources["TabBarHeight"];
                        return new Thickness(15, statusBarHeight, 15, itemHeight);  
            } 
        }
        public Command OnCloseCommand { get; }
        public Command ReloadCommand { get; }
		#endregion

		#region method
		void Notifications_CollectionChanged (object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Re-raises every add, remove or clear as a change of the Notifications property
			// itself, so bindings that read the whole collection re-evaluate.
			OnPropertyChanged(nameof(Notifications));
		}

		async void ExecuteCloseCommand(object obj)
        {
            await Shell.Current.Navigation.PopPopupAsync();
        }
        void OnMessageChange(){
            // Maps each of the four known statuses to its text; any other status leaves Message as
            // it was.
            if(NotifsStatus == ListStatus.Loading)
            {
                Message = "Cargando...";
            }
            else if(NotifsStatus == ListStatus.Empty)
            {
                Message = "No hay notificaciones por el momento";
            }
            else if(NotifsStatus == ListStatus.Reload)
            {
                Message = "No se pudieron obtener las notificaciones.";
            }
            else if(NotifsStatus == ListStatus.HasItems)
            {
                Message = "";
            }

            
        }

        async void ExecuteReloadCommand(object obj)
        {
            // The status is set to Loading before the request so the view shows the loading
            // message while it waits.
            NotifsStatus = ListStatus.Loading;
            await LoadDataAsync();
        }

        /// <summary>
        /// Adds two fixed sample items to the collection without changing NotifsStatus.
        /// </summary>
        void LoadMockData(){
            Notifications.Add( new Models.Notifications{
                Title = "Nueva Receta",
                Description = "Hemos agregado una nueva receta de ensaladas, lorem ipsum dolor sit amet."
            });
            Notifications.Add( new Models.Notifications{
                Title = "TIPS Y CONSEJOS",
                Description = "Pensando en tus gustos, tenemos una nueva sugerencia para que experimentes en tus recetas."
            });

        }
        async Task LoadDataAsync()
        {
            // When offline, no request is made and the list is left as it was; the status becomes
            // Reload and an alert is awaited.
            if(!App.IsInternetAvailable){
                NotifsStatus = ListStatus.Reload;
                await AlertManager.NoInternetAlertAsync(false);
                return;
            }
            try{
                // The list is cleared before the request, so a failed reload ends with an empty
                // list rather than the old items.
                Notifications?.Clear();
                var response = await SessionManager.Instance.Notficaciones();
                // A response that is not a success reports Reload, not Empty.
                if(response.IsSuccess){
                    // The null-conditional chain makes a null response body, a null Data list or
                    // an empty list all count as no items.
                    if(response.SuccessResponse?.Data?.Count > 0){
                        foreach (var notification in response.SuccessResponse.Data)
                        {
                            // The raw service item is kept in Data alongside the mapped id, title
                            // and description.
                            Notifications.Add(new Notifications{
                                Id = notification.Id,
                                Title = notification.Titulo,
                                Description = notification.Contenido,
                                Data = notification
                            });    
                        }
                        
                    }
                }
                // Three outcomes: any items give HasItems; a success with zero items gives Empty;
                // a failed response gives Reload.
                NotifsStatus = (Notifications?.Count > 0 ) ? ListStatus.HasItems : (response.IsSuccess ? ListStatus.Empty : ListStatus.Reload);

            }catch(Exception e)
            {
                // Because the list was cleared first, HasItems here only results if the exception
                // came after some items had already been added.
                NotifsStatus = (Notifications?.Count > 0 ) ? ListStatus.HasItems : ListStatus.Reload;
                Console.WriteLine(e.StackTrace);
            }
        }
		#endregion
	}
}
