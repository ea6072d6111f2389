/*
 * Adds one tip, identified by the id given at construction, to the user's favorites through the
 * shared session. On success it closes the popup; on failure it shows an alert. IsSaveEnabled is
 * cleared while the request runs, so a bound save button can't start a second request.
 */
using Caldeno.Helpers;
using LanbeLia.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Caldeno.ViewModels
{
    public class AddToTipsPopupViewModel : BaseViewModel
    {
        #region Fields

        private string _tipid = "";

        private bool _isSaveEnabled = true;

        #endregion

        #region Command

        public AddToTipsPopupViewModel(string tipid)
        {
            _tipid = tipid;
            AddToTipsCommand = new Command(ExecuteAddToTipsCommand);
        }

        #endregion

        #region Property

        public bool IsSaveEnabled
        {
            get => _isSaveEnabled;
            set => SetProperty(ref _isSaveEnabled, value);
        }

        public Command AddToTipsCommand { get; }

        #endregion

        #region ExecuteCommands

        /// <summary>
        /// IsSaveEnabled is switched off before the await and back on afterwards. Exceptions from
        /// the request or the navigation are caught, so the flag is restored on every path,
        /// including after the popup has closed.
        /// </summary>
        private async void ExecuteAddToTipsCommand(object obj)
        {
            IsSaveEnabled = false;

            try
            {
                var result = await SessionManager.Instance.AddTipFavs(_tipid);

                if (result.IsSuccess)
                {
                    await Shell.Current.Navigation.PopPopupAsync();
                }
                else
                {
                    await AlertManager.ShowAlert("Lo sentimos", "No se pudo agregar a tus tips, por favor intentelo más tarde", "Ok", AlertManager.AlertType.Standard);
                }
            }
            catch (System.Exception)
            {

            }

            IsSaveEnabled = true;
        }

        #endregion
    }
}
