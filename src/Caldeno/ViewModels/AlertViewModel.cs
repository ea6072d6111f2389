/*
 * Backs a reusable alert popup whose title, text, button captions and alert type are bindable
 * properties with placeholder defaults. Its OK command dismisses the popup. Setting CloseCallPage
 * before the alert is shown makes OK also pop the page that raised it, so one tap closes both.
 */
using System;
using System.Runtime.CompilerServices;
using Caldeno.Helpers;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using static Caldeno.Helpers.AlertManager;

namespace Caldeno.ViewModels
{
    public class AlertViewModel : BaseViewModel
    {
        #region Fields

        private string _title = "Title";
        private string _text = "Text";
        private string _acceptButtonText = "Ok";
        private string _cancelButtonText = "Cancel";
        private AlertType _alertType;
        /// <summary>
        /// Defaults to false, so OK only closes popups unless the caller opts in.
        /// </summary>
        private bool _closeCallPage = false;

        #endregion

        #region Command

        public AlertViewModel()
        {
        }

        #endregion

        #region Property

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public string Text
        {
            get => _text;
            set => SetProperty(ref _text, value);
        }

        public string AcceptButtonText
        {
            get => _acceptButtonText;
            set => SetProperty(ref _acceptButtonText, value);
        }

        public string CancelButtonText
        {
            get => _cancelButtonText;
            set => SetProperty(ref _cancelButtonText, value);
        }

        public AlertType AlertTypeOption
        {
            get => _alertType;
            set => SetProperty(ref _alertType, value);
        }
        public bool CloseCallPage
        {
            get => _closeCallPage;
            set => SetProperty(ref _closeCallPage, value);
        }

        /// <summary>
        /// Created lazily on first read and cached, so every binding receives the same Command
        /// instance.
        /// </summary>
        private Command _onOkCommand;
        public Command OnOkCommand => _onOkCommand ?? (_onOkCommand = new Command(ExecuteOkCommand));

        #endregion

        /// <summary>
        /// Every popup is popped, not just this one. Only after that completes is the regular
        /// navigation stack popped, so the page lying under the popups is the one removed.
        /// </summary>
        private async void ExecuteOkCommand(object obj)
        {
            await Shell.Current.Navigation.PopAllPopupAsync();

            if (CloseCallPage)
            {
                await Shell.Current.Navigation.PopAsync();
            }
        }
    }
}
