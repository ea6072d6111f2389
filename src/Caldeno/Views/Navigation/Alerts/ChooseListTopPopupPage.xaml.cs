/*
 * Copies a passed collection of ListTop items into the page's own bindable List, lets the user
 * flip each item's IsSelected through OnSelectCommand, and on the button click closes the popup
 * and hands a copy of List to the constructor's callback. The page is its own binding context, so
 * the view binds straight to List and the commands.
 */
using Caldeno.Models;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Alerts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseListTopPopupPage 
    {
        public ObservableCollection<ListTop> List { get; } = new ObservableCollection<ListTop>();

        Action<List<ListTop>> _onUpDateList;

        public ChooseListTopPopupPage(ObservableCollection<ListTop> list, Action<List<ListTop>> OnUpDateList)
        {

            InitializeComponent();
            BindingContext = this;
            // Subscribed before LoadingData fills List, so each queued add raises a List property
            // change for the bindings.
            List.CollectionChanged += List_CollectionChanged;
            OnSelectCommand = new Command<ListTop>(ExecuteSelectCommand);
            OkCommand = new Command(ExecuteOkCommand);
            _onUpDateList = OnUpDateList;
            // Not awaited, so the constructor returns while the copying continues on a background
            // thread.
            LoadingData(list);
          
        }

        public Command OnSelectCommand { get; }
        public Command OkCommand { get; }

        private void List_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(List));
        }

        void ExecuteOkCommand(object obj)
        {
        }

        void ExecuteSelectCommand(ListTop list)
        {
            list.IsSelected = !list.IsSelected;
        }

        async Task LoadingData(ObservableCollection<ListTop> list)
        {
            await Task.Run(() =>
            {

                // Clear and each Add are posted to the main thread because List is bound to the
                // UI.
                Device.InvokeOnMainThreadAsync(() =>
                {
                    List?.Clear();

                });

                if (list?.Count > 0)
                {
                    foreach (var i in list)
                    {
                        Device.InvokeOnMainThreadAsync(() =>
                        {
                            List.Add(i);
                        });
                    }

                }
            });
        }

        async void Button_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync(true);
            // ToList gives the callback a separate list, taken after the popup has been popped.
            _onUpDateList?.Invoke(List.ToList());
        }

    }
}
