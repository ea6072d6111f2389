/*
 * Static helpers that push Rg.Plugins.Popup pages onto Shell.Current.Navigation, always animated.
 * ShowAlert is the core, and the no-internet variants fill it with localized resource strings.
 * Every method depends on Shell.Current being set when it runs. NoInternetAlertAsync runs on the
 * caller's thread and can be awaited. NoInternetAlert instead queues the same work on the main
 * thread and returns at once.
 */
using Caldeno.Resx;
using Caldeno.Views.Navigation.Alerts;
using LanbeLia.Models.Api;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Caldeno.Helpers
{
    public class AlertManager
    {
        public AlertManager()
        {
        }
        
        /// <summary>
        /// The value is passed to AlertPage unchanged, and AlertPage decides what each member
        /// changes.
        /// </summary>
        public enum AlertType
        {
            Standard = 0,
            NotShowIconClose = 1,
            LongTitle = 2
        }
        
        public static async Task ShowAlert(string title, string message, string ok, AlertType alertType = AlertType.Standard, bool closeCallPage = false)
        {
            await Shell.Current.Navigation.PushPopupAsync(new AlertPage(title, message, ok, alertType, closeCallPage), true);
        }

        public static async Task NoInternetAlertAsync(bool closeCallPage = false)
        {
            await ShowAlert(AppResources.InternetTitle, AppResources.InternetNoConectionMessage,
                AppResources.CloseTitle, closeCallPage: closeCallPage);
        }

        /// <summary>
        /// This method returns before the popup is shown, so callers cannot await it or observe
        /// failures from the queued lambda.
        /// </summary>
        public static void NoInternetAlert(bool closeCallPage = false)
        {
            Device.BeginInvokeOnMainThread(async () => {
                 await ShowAlert(AppResources.InternetTitle, AppResources.InternetNoConectionMessage,
                    AppResources.CloseTitle, closeCallPage: closeCallPage);
            });
        }

        public static async Task AddTop(string recipeid, List<ListTopModel>listTops)
        {
            await Shell.Current.Navigation.PushPopupAsync(new SelectOrAddTopPopupPage(recipeid,listTops), true);
        }

        /// <summary>
        /// The callback is handed to ChooseListTopPopupPage, which decides when it is invoked.
        /// </summary>
        public static async Task ChooseListTop(ObservableCollection<Models.ListTop> list, System.Action<List<Models.ListTop>> OnUpDateList)
        {
            await Shell.Current.Navigation.PushPopupAsync(new ChooseListTopPopupPage(list,OnUpDateList), true);
        }

        public static async Task LoginOrRegisterMessage(string text)
        {
            await Shell.Current.Navigation.PushPopupAsync(new LoginOrRegisterPopupPage(text), true);
        }
    }
}
