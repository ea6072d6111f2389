/*
 * Drives a step-by-step picker whose steps and options come from SessionManager.TeSugieroOpciones,
 * loaded at construction and again on reload. Each step is a WizardModel holding WizardItemModel
 * options, and WizardSelected points at the current step and marks it IsCurrent. Picking an option
 * records it in a shared pick list, dims the step's other options and moves forward. On the last
 * step the picks go to a WizardResultPage, and RestartWizard resets the step, picks, selection and
 * opacities. Back removes picks, close navigates away and also restarts, and Shell navigation and
 * resets that may run off the UI thread are posted to the main thread.
 */
using Caldeno.Helpers;
using Caldeno.Models;
using Caldeno.Models.Api;
using Caldeno.Views.Navigation;
using LanbeLia.Models;
using LanbeLia.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Caldeno.ViewModels
{
    public class WizardViewModel : BaseViewModel
    {
        #region variables.     

        private int _wizardSelected;
        /// <summary>
        /// Picks in the order made. Each carries its step's Id as GroupId, which ExecutePrevCommand
        /// uses to drop them, and the whole list goes to WizardResultPage once the last step is
        /// picked.
        /// </summary>
        private readonly List<WizardItemModel> _optionsWizardItems = new List<WizardItemModel>();
        private WizardItemModel _selectedItem = new WizardItemModel { Category = "-1" };

        #endregion

        #region Properties

        public ObservableCollection<WizardModel> WizardItems { get; } = new ObservableCollection<WizardModel>();     
        public int WizardSelected
        {
            get => _wizardSelected;
            set
            {
                // IsCurrent is recomputed only when the value really changes, so code that needs
                // the flags right without a change, as after loading, has to set them itself.
                if (SetProperty(ref _wizardSelected, value))
                    WizardItems?.ForEach(w => { w.IsCurrent = w.Index == _wizardSelected; });
            }
        }       
        public WizardItemModel SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Only a changed value runs OnSelectedItem. RestartWizard sets null so that the
                // next pick counts as a change.
                if (SetProperty(ref _selectedItem, value))
                {
                    OnSelectedItem();
                }
            }
        }
        /// <summary>
        /// False when no steps are loaded, as after a failed or offline load, which blocks Next,
        /// Prev and item taps from advancing.
        /// </summary>
        public bool IsEnabled => WizardItems?.Count > 0;

        #endregion

        #region Commands
        public Command OnNextCommand { get; }
        public Command OnPrevCommand { get; }
        public Command OnSelectItemCommand { get; }
        public Command ReloadCommand { get; }
        public Command OnCloseCommand { get; }
        #endregion

        public WizardViewModel()
        {
            // IsEnabled is computed, so collection changes must raise its change notice for
            // bindings to refresh.
            WizardItems.CollectionChanged += WizardItems_CollectionChanged;
            OnNextCommand = new Command<string>(ExecuteNextCommand);
            OnPrevCommand = new Command<string>(ExecutePrevCommand);
            OnSelectItemCommand = new Command<WizardItemModel>(ExecuteSelectItemComand);
            ReloadCommand = new Command(ExecuteReloadCommand);
            OnCloseCommand = new Command(ExecuteCloseCommand);

            // LoadDataAsync is started without awaiting. It clears IsBusy itself when it finishes
            // or finds no connection.
            IsBusy = true;
            LoadDataAsync();
        }


        #region Events
        void WizardItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(WizardItems));
            OnPropertyChanged(nameof(IsEnabled));
        }
        #endregion

        #region ICommand command methods

        private void ExecuteCloseCommand(object obj)
        {
            // Runs off the UI thread, so every Shell call is posted to the main thread.
            // RestartWizard is called without waiting for that navigation to finish.
            _ = Task.Run(() =>
            {
                try
                {
                    // Returns to the previous route unless there is none or it was //suggest; in
                    // those cases it goes to //home.
                    if (App.PrevNavState != null && App.PrevNavState?.Location?.ToString() != "//suggest")
                    {
                        _ = Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await Shell.Current.GoToAsync(App.PrevNavState);
                        });
                    }
                    else
                    {
                        _ = Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await Shell.Current.GoToAsync("//home");
                        });
                    }
                    RestartWizard();
                }
                catch (Exception)
                {
                    // Any failure falls back to //home and still resets the wizard.
                    _ = Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("//home");
                    });
                    RestartWizard();
                }
            });
        }
        private async void ExecutePrevCommand(string opt)
        {
            // There is nothing to go back from on step 0 or with no steps loaded.
            if (IsEnabled && WizardSelected > 0)
            {
                if (WizardSelected == 1)
                {
                    _optionsWizardItems.Clear();
                }
                else
                {
                    // Going back from step N drops only the picks whose GroupId matches the Id
                    // of step N-1, the step returned to, whose pick is made again; picks made on
                    // earlier steps stay. Going back from step 1 clears every pick at once.
                    var wId = WizardItems[WizardSelected - 1].Id;
                    _optionsWizardItems.RemoveAll(i => i.GroupId == wId);
                }
                WizardSelected--;
            }
        }
        private async void ExecuteNextCommand(string opt)
        {
            if (IsEnabled)
            {
                // Advances while steps remain. With 3 steps (indexes 0 to 2), Next moves from 0 to
                // 1 to 2, and on 2 it opens the result page instead.
                if (WizardSelected < WizardItems.Count - 1)
                {
                    WizardSelected++;
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new WizardResultPage(_optionsWizardItems, RestartWizard));
                    // RestartWizard runs one second after the push, so the reset happens behind
                    // the result page.
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    RestartWizard();
                }
            }

        }
        private async void OnSelectedItem()
        {
            if (SelectedItem != null)
            {
                try
                {
                    // The pick is stored first. Then the step's options are dimmed to 0.3, the
                    // chosen one is raised back to 1, and the wizard advances as Next would.
                    _optionsWizardItems.Add(SelectedItem);
                    WizardItems[WizardSelected]?.Items?.ForEach(i => { i.Opacity = 0.3; });
                    SelectedItem.Opacity = 1;

                    OnTapItemNext();

                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Same path as ExecuteNextCommand, reached by tapping an option instead of the Next
        /// button.
        /// </summary>
        private async void OnTapItemNext()
        {
            if (IsEnabled)
            {
                if (WizardSelected < WizardItems.Count - 1)
                {
                    WizardSelected++;
                }
                else
                {
                    await Shell.Current.Navigation.PushAsync(new WizardResultPage(_optionsWizardItems, RestartWizard));
                    await Task.Delay(TimeSpan.FromSeconds(1));
                    RestartWizard();
                }
            }
        }
        private void ExecuteSelectItemComand(WizardItemModel selected)
        {
            SelectedItem = selected;
        }
        public async void RestartWizard()
        {
            IsBusy = false;

            // Step and selection changes touch bound state. They are posted to the main thread
            // because ExecuteCloseCommand calls this from a background task, while the picks list
            // is cleared right away on the calling thread.
            _ = Device.InvokeOnMainThreadAsync(() =>
            {
                WizardSelected = 0;
            });
            _optionsWizardItems?.Clear();

            _ = Device.InvokeOnMainThreadAsync(() =>
            {
                // Null passes through the setter without recording a pick, and all options return
                // to full opacity.
                SelectedItem = null;
                WizardItems?.ForEach(w => { w.Items?.ForEach(i => { i.Opacity = 1; }); });   
            });
            await Task.Delay(TimeSpan.FromSeconds(1));
            IsBusy = false;
        }
        private async void ExecuteReloadCommand(object obj)
        {
            // Picks, selection and step are reset only if the user has moved past step 0.
            if (WizardSelected > 0)
            {
                WizardSelected = 0;
                _optionsWizardItems?.Clear();
                SelectedItem = null;
                WizardItems?.ForEach(w =>
                {
                    w.Items?.ForEach(i => { i.Opacity = 1; });
                });
            }
            // Loads the steps again in place of the ones shown.
            WizardItems.Clear();
            await LoadDataAsync();
        }
        async Task LoadDataAsync()
        {
            // When offline, shows the alert and leaves the current steps as they are.
            if (!App.IsInternetAvailable)
            {
                IsBusy = false;
                await AlertManager.NoInternetAlertAsync(false);
                return;
            }

            IsBusy = true;

            try
            {
                Response<TeSugieroOpcionesResponse, ErrorResponse> response =
                    await SessionManager.Instance.TeSugieroOpciones();
                if (response.IsSuccess)
                {
                    if (response.SuccessResponse?.Count > 0)
                    {
                        // Index follows the Orden sort, so it equals the step's position in
                        // WizardItems, which the commands index by WizardSelected. This holds
                        // because the collection is empty before each load.
                        int index = 0;
                        foreach (TeSugieroOpcion item in from o in response.SuccessResponse
                                                            orderby o.Orden
                                                            select o)
                        {
                            // Step Id "1" always uses the title-image layout. Other steps use
                            // Type1 below 7 tags and Type2 from 7 up, and columns follow the same
                            // count: 5 tags give 2 columns, 9 give 4. Null Tags makes the
                            // comparison false, giving Type2 and 4 columns.
                            WizardItems.Add(new WizardModel
                            {
                                Id = item.Id,
                                Index = index++,
                                Name = item.Descripcion,
                                WizardTemplateType = item.Id == "1" ? TagType.Type1_TitleImage : item.Tags?.Count < 7 ? TagType.Type1 : TagType.Type2,
                                Columns = item.Tags?.Count < 7 ? 2 : 4,
                                Items = GetTags(groupid: item.Id, tags: item.Tags)
                            });
                        }
                        // The WizardSelected setter only updates IsCurrent on a change, and the
                        // step may already be 0 here, so the flags are set directly.
                        WizardItems?.ForEach(w => { w.IsCurrent = w.Index == _wizardSelected; });
                    }
                }
            }
            catch (Exception)
            {

            }
            // Reached on success, on an empty result and after a swallowed error alike.
            IsBusy = false;
        }    
        private List<WizardItemModel> GetTags(string groupid, List<TeSugieroCategoria> tags)
        {
            List<WizardItemModel> options = new List<WizardItemModel>();
            // Null or empty tags give an empty option list.
            if (tags?.Count > 0)
            {
                foreach (TeSugieroCategoria item in tags)
                {
                    // Only tags with Estatus "published" become options, but sizing uses the full
                    // tag count. So 8 tags with 3 published still get image size 54 and font size
                    // 14.
                    if (item.Estatus == "published")
                    {
                        options.Add(new WizardItemModel
                        {
                            GroupId = groupid,
                            Id = item.Id,
                            Name = item.Nombre,
                            Image = item.Imagen,
                            ImageWidth = tags.Count < 7 ? 68 : 54,
                            ImmageHeight = tags.Count < 7 ? 68 : 54,
                            FontSize = tags.Count < 7 ? 18 : 14,
                            Category = item.Id
                        });
                    }
                }
            }
            return options;
        }
       
        #endregion
    }

}
