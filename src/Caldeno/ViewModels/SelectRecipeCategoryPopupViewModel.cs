/*
 * Backs a popup that pages through categories with left and right arrows so the user can pick one
 * item inside a category. Position indexes Cats; changing it sets SelectedCat and refreshes both
 * arrow states. LoadingData copies the given categories and picks the starting page. Picking an
 * item marks it as the only selected item across all categories and reports the category id and
 * item id to the caller's callback. It then closes the popup after a short pause.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Caldeno.Helpers;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;


namespace Caldeno.ViewModels
{
    public class SelectRecipeCategoryPopupViewModel : BaseViewModel
    {

        #region Fields
        string _catid = "";
        string _selCat = "";
        /// <summary>
        /// Called with the selected category id first and the item id second.
        /// </summary>
        Action<string, string> _onSelectedItem;
        double _heightBanner;
        Thickness _marginCat;
        Category _selectedCat;
        int _position;
        #endregion

        #region Progerties

        public ObservableCollection<Category> Cats { get; } = new ObservableCollection<Category>();
        public ObservableCollection<CategoryItem> List { get; } = new ObservableCollection<CategoryItem>();
        public SelectRecipeCategoryPopupViewModel(string selectedCat, List<Category> list, Action<string, string> OnSelectedItem)
        {
            Cats.CollectionChanged += Cats_CollectionChanged;
            List.CollectionChanged += List_CollectionChanged;

            OnSelectCommand = new Command<CategoryItem>(ExecuteSelectCommand);
            OnChageCatCommand = new Command<string>(ExecuteChangeCatCommand);
            OnCloseCommand = new Command(ExecuteCloseCommand);

            _selCat = selectedCat;
            _onSelectedItem = OnSelectedItem;

            LoadingData(selectedCat, list);
        }
        #endregion

        public Category SelectedCat
        {
            get => _selectedCat;
            set
            {
                SetProperty(ref _selectedCat, value);
            }
        }

        /// <summary>
        /// Changes only take effect when the value differs. The new value must be a valid index
        /// into Cats, or the indexer throws.
        /// </summary>
        public int Position
        {
            get => _position;
            set
            {
                if (SetProperty(ref _position, value))
                {
                    SelectedCat = Cats[Position];
                    OnPropertyChanged(nameof(LeftArrowEnabled));
                    OnPropertyChanged(nameof(RightArrowEnabled));
                }
            }
        }

        public bool LeftArrowEnabled => (Position > 0);
        /// <summary>
        /// With no categories, Count - 1 is -1, so both arrows are disabled.
        /// </summary>
        public bool RightArrowEnabled => (Position < (Cats.Count - 1));

        #region Comands

        public Command OnSelectCommand { get; }
        public Command OnChageCatCommand { get; }
        public Command OnCloseCommand { get; }
        #endregion

        #region Events
        void Cats_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Cats));
        }
        void List_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(List));
        }
        #endregion

        #region methods
        /// <summary>
        /// Only the strings "left" and "right" are handled. Each step stays within 0 to Cats.Count
        /// - 1, so for 4 categories the position never passes 3.
        /// </summary>
        void ExecuteChangeCatCommand(string obj)
        {
            if (obj == "left")
            {
                if (Position > 0)
                {
                    Position--;
                }
            }
            else if (obj == "right")
            {
                int count = Cats?.Count - 1 ?? 0;

                if (Position < count)
                {
                    Position++;
                }
            }

        }

        async void ExecuteCloseCommand(object obj)
        {
            await Shell.Current.Navigation.PopPopupAsync(true);
        }
        async void ExecuteSelectCommand(CategoryItem item)
        {
            try
            {
                SelectedCat = Cats[Position];
                // Every category is flagged by whether it is the current one. Its items are
                // flagged only if it is the current category and the item id matches. With items
                // of the same id in two categories, only the one on the current page ends up
                // selected.
                Cats.ForEach(c => { c.IsSelected = c.Id == SelectedCat.Id; c.List?.ForEach(l => l.IsSelected = (c.Id == SelectedCat.Id && l.Id == item.Id)); });

                item.IsSelected = true;
                _onSelectedItem?.Invoke(SelectedCat.Id, item?.Id);

                // The pause keeps the new selection visible for 0.3 s before the popup closes.
                await System.Threading.Tasks.Task.Delay(TimeSpan.FromSeconds(0.3));
                await Shell.Current.Navigation.PopPopupAsync(true);

            }
            catch (Exception)
            {
                
            }
        }
        void LoadingData(string selcatid, List<Category> cats)
        {
            Cats?.Clear();

            if (cats?.Count > 0)
            {
                foreach (Category c in cats) Cats.Add(c);
            }

            // A given category id wins. If it is not found, IndexOf gives -1, which is clamped to
            // 0.
            if (!string.IsNullOrWhiteSpace(selcatid))
            {
                // IndexOf returns -1 when no category has the id; the first page is shown then.
                Position = Math.Max(0, Cats?.IndexOf(Cats.FirstOrDefault(c => c.Id == selcatid)) ?? 0);
            }
            else if (Cats.Any(c => c.IsSelected))
            {
                // Looks the category up in the parameter list. Cats holds the same objects, so
                // IndexOf finds it.
                Position = Cats?.IndexOf(cats.FirstOrDefault(c => c.IsSelected)) ?? 0;
            }
            else
            {
                Position = 0;
            }

            // Set directly because the Position setter skips unchanged values. Starting at the
            // default 0 would otherwise leave SelectedCat null.
            SelectedCat = Cats.Count > 0 ? Cats[Position] : null;
        }

        #endregion
    }
}
