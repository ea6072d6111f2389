/*
 * Routes Firebase push notifications into the app. On a token refresh it registers the device,
 * subscribes to a general topic and to one topic per platform, stores the token, and then
 * subscribes to a per-user topic when a user is logged in. Received and opened notifications are
 * flattened from their data dictionaries into strings, and the category must parse as a defined
 * PushNotificationCategory. Both paths meet in ProcessPushNotification, which ignores everything
 * while logged out; PNCategory then navigates through Shell, shows an alert and removes the
 * notification. AppMobileSettings holds the shared state: login, user id, device token and the
 * last opened notification.
 */
using Caldeno.Helpers;
using Caldeno.Models;
using Caldeno.Resx;
using Caldeno.Views.Navigation;
using LanbeLia.Helpers;
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanbeLia.Services
{
    public static class PushNotificationHandler
    {
        /// <summary>
        /// The work runs on a thread-pool task, so the event handler returns at once and the
        /// subscriptions happen in the background.
        /// </summary>
        public static void OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            Task.Run(() =>
            {
                CrossFirebasePushNotification.Current.RegisterForPushNotifications();
                CrossFirebasePushNotification.Current.Subscribe("caldeno_general");

                // Adds exactly one platform topic; on platforms other than iOS and Android, only
                // the general topic is subscribed.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    CrossFirebasePushNotification.Current.Subscribe("caldeno_ios");
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    CrossFirebasePushNotification.Current.Subscribe("caldeno_android");
                }

                // The token must be stored before SubscribeUser runs, because SubscribeUser does
                // nothing while DeviceToken is blank.
                LanbeLia.Helpers.AppMobileSettings.DeviceToken = e.Token;

                SubscribeUser();
            });
        }

        /// <summary>
        /// Needs both a login and a non-blank device token; if either is missing, it returns
        /// without subscribing to the topic or reporting the token.
        /// </summary>
        public static void SubscribeUser()
        {
            if (LanbeLia.Helpers.AppMobileSettings.IsLogin && !string.IsNullOrWhiteSpace(LanbeLia.Helpers.AppMobileSettings.DeviceToken))
            {
                // Per-user topic name: UserId 42 gives "caldeno_42". UnSubscribeUser builds the
                // same name.
                var FireBaseNotification_USER = string.Format("caldeno_{0}", LanbeLia.Helpers.AppMobileSettings.UserId);

                CrossFirebasePushNotification.Current.Subscribe(FireBaseNotification_USER);

                // Reports the current user id and device token through SessionManager once the
                // topic subscription has been requested.
                SessionManager.Instance.SetDeciveToken(LanbeLia.Helpers.AppMobileSettings.UserId, LanbeLia.Helpers.AppMobileSettings.DeviceToken);
            }
        }

        /// <summary>
        /// Rebuilds the same per-user topic name as SubscribeUser from UserId. It does nothing once
        /// IsLogin is false, so it must run before login data is cleared, or the user topic stays
        /// subscribed. Unlike SubscribeUser, it does not check the token.
        /// </summary>
        public static void UnSubscribeUser()
        {
            if (LanbeLia.Helpers.AppMobileSettings.IsLogin)
            {
                var FireBaseNotification_USER = string.Format("caldeno_{0}", LanbeLia.Helpers.AppMobileSettings.UserId);

                CrossFirebasePushNotification.Current.Unsubscribe(FireBaseNotification_USER);

                SessionManager.Instance.SetDeciveToken(LanbeLia.Helpers.AppMobileSettings.UserId, LanbeLia.Helpers.AppMobileSettings.DeviceToken);
            }
        }

        public static void OnNotificationAction(object source, FirebasePushNotificationResponseEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.Identifier))
            {
                foreach (KeyValuePair<string, object> p in e.Data)
                {

                }
            }        
        }

        /// <summary>
        /// Each field accepts both its plain key and its "aps."-prefixed form; if a payload carries
        /// both, the one enumerated last wins. Unknown keys are ignored, and missing fields stay
        /// empty strings.
        /// </summary>
        public static void OnNotificationReceived(object source, FirebasePushNotificationDataEventArgs e)
        {
            string category = string.Empty;
            string id = string.Empty;
            string title = string.Empty;
            string message = string.Empty;
            string iconnumber = string.Empty;
            string extra = string.Empty;
            string itemid = string.Empty;

            foreach (KeyValuePair<string, object> p in e.Data)
            {
                switch (p.Key)
                {
                    case "category":
                    case "aps.category":
                        category = p.Value.ToString();
                        break;
                    case "ID":
                    case "aps.ID":
                        id = p.Value.ToString();
                        break;
                    case "title":
                    case "aps.alert.title":
                        title = p.Value.ToString();
                        break;
                    case "body":
                    case "aps.alert.body":
                        message = p.Value.ToString();
                        break;
                    case "extra":
                    case "aps.extra":
                        extra = p.Value.ToString();
                        break;
                    case "iconnumber":
                    case "aps.iconnumber":
                        iconnumber = p.Value.ToString();
                        break;
                    case "itemid":
                    case "aps.itemid":
                        itemid = p.Value.ToString();
                        break;
                }
            }

            // The category must be an integer that names a defined enum member. For example,
            // "abc", an empty category or an undefined number drops the notification silently, and
            // then not even the id is recorded.
            int pncategory;
            if (Int32.TryParse(category, out pncategory) && Enum.IsDefined(typeof(PushNotificationCategory), pncategory))
            {
                LanbeLia.Helpers.AppMobileSettings.PushNotificationID = id;
                // Passing displayalert as true sends this down the foreground path, which checks
                // the body and updates the badge.
                ProcessPushNotification((PushNotificationCategory)pncategory, id, title, message, iconnumber, itemid, extra, true);
            }
        }

        /// <summary>
        /// Unlike the received handler, title and body are read only from the aps.alert keys and
        /// iconnumber only from aps.iconnumber. Category and extra accept both forms, and within
        /// one payload whichever matching key is enumerated last wins.
        /// </summary>
        public static void OnNotificationOpened(object source, FirebasePushNotificationResponseEventArgs e)
        {
            string category = string.Empty;
            string id = string.Empty;
            string title = string.Empty;
            string message = string.Empty;
            string extra = string.Empty;
            string itemid = string.Empty;
            string iconnumber = string.Empty;

            foreach (KeyValuePair<string, object> p in e.Data)
            {
                if (p.Key == "category")
                {
                    category = p.Value.ToString();
                }
                if (p.Key == "extra")
                {
                    extra = p.Value.ToString();
                }

                switch (p.Key)
                {
                    case "aps.category":
                        category = p.Value.ToString();
                        break;
                    case "aps.ID":
                    case "ID":
                        id = p.Value.ToString();
                        break;
                    case "aps.alert.title":
                        title = p.Value.ToString();
                        break;
                    case "aps.alert.body":
                        message = p.Value.ToString();
                        break;
                    case "aps.extra":
                        extra = p.Value.ToString();
                        break;
                    case "aps.iconnumber":
                        iconnumber = p.Value.ToString();
                        break;
                    case "itemid":
                    case "aps.itemid":
                        itemid = p.Value.ToString();
                        break;
                }
            }
            // Every opened notification overwrites these settings before any validation, so an
            // unparseable category or empty fields are still stored and NavigatePush is still set
            // to true.
            LanbeLia.Helpers.AppMobileSettings.PushNotificationID = id;
            LanbeLia.Helpers.AppMobileSettings.PushNotificationCategory = category;
            LanbeLia.Helpers.AppMobileSettings.PushNotificationTitle = title;
            LanbeLia.Helpers.AppMobileSettings.PushNotificationBody = message;
            LanbeLia.Helpers.AppMobileSettings.PushNotificationItemId = itemid;
            LanbeLia.Helpers.AppMobileSettings.PushNotificationExtra = extra;
            LanbeLia.Helpers.AppMobileSettings.PushNotificationIconNumber = iconnumber;
            LanbeLia.Helpers.AppMobileSettings.PushNotificationNavigatePush = true;

            // A valid category is handled with displayalert false, which takes the tap path.
            int pncategory;
            if (Int32.TryParse(category, out pncategory))
            {
                if (Enum.IsDefined(typeof(PushNotificationCategory), pncategory))
                {
                    ProcessPushNotification((PushNotificationCategory)pncategory, id, title, message, iconnumber, itemid, extra, false);
                }
            }
        }

        /// <summary>
        /// Nothing happens while logged out. Otherwise displayalert chooses between foreground
        /// handling (body check and badge update) and tap handling, and both end in PNCategory.
        /// </summary>
        public static void ProcessPushNotification(PushNotificationCategory pushNotificationCategory, string ID, string title, string message, string iconnumber, string itemid, string extra, bool displayalert = false)
        {
            if (!LanbeLia.Helpers.AppMobileSettings.IsLogin)
                return;

            if (displayalert)
            {
                ReceiveNotificationOnForeground(pushNotificationCategory, ID, title, message, iconnumber, itemid, extra);           
            }
            else
            {
                TapOnNotification(pushNotificationCategory, ID, title, message, iconnumber, itemid, extra);
            }
        }

        /// <summary>
        /// Goes straight to PNCategory without the body check, so tapping a notification with an
        /// empty body still navigates and deletes it.
        /// </summary>
        public static void TapOnNotification(PushNotificationCategory pushNotificationCategory, string ID, string title, string message, string iconnumber, string itemid, string extra)
        {
            PNCategory(pushNotificationCategory, ID, title, message, iconnumber, itemid, extra);
        }

        public static void ReceiveNotificationOnForeground(PushNotificationCategory pushNotificationCategory, string ID, string title, string message, string iconnumber, string itemid, string extra)
        {
            // A blank body drops the notification entirely, before any badge update or navigation.
            if (string.IsNullOrWhiteSpace(message))
                return;       

            LanbeLia.Helpers.AppMobileSettings.PushRecive = false;

            // Sets the badge from the payload's icon number; see UpdateIconBadgeValue for how
            // empty or negative values are treated.
            UpdateIconBadgeValue(iconnumber, true);

            PNCategory(pushNotificationCategory, ID, title, message, iconnumber, itemid, extra);
        }

        /// <summary>
        /// Most cases follow one pattern: navigate to a Shell route, show an alert only when both
        /// title and body are non-empty, then delete the notification by its id. Navigation and
        /// alert are queued on the main thread as separate calls and are not awaited, so this
        /// method returns without waiting for either.
        /// </summary>
        private static void PNCategory(PushNotificationCategory pushNotificationCategory, string ID, string title, string message, string iconnumber, string itemid, string extra)
        { 
            switch (pushNotificationCategory)
            {
                // Popup shows only the alert and deletes the notification; it does not navigate.
                case PushNotificationCategory.Popup: 
                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                    {
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await AlertManager.ShowAlert(title, message, AppResources.StringOK);
                        });
                    }

                    DeletNotification(ID);
                    break;

                // This case and the next six differ only in the Shell route they navigate to; each
                // then follows the alert-and-delete pattern.
                case PushNotificationCategory.Recetas:
                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("//recipes");
                    });

                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                    {
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await AlertManager.ShowAlert(title, message, AppResources.StringOK);
                        });
                    }

                    DeletNotification(ID);
                    break;
                case PushNotificationCategory.Tips:
                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("//tips");
                    });

                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                    {
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await AlertManager.ShowAlert(title, message, AppResources.StringOK);
                        });
                    }

                    DeletNotification(ID);
                    break;
                case PushNotificationCategory.TuTop:      
                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("//favorites");
                    });

                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                    {
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await AlertManager.ShowAlert(title, message, AppResources.StringOK);
                        });
                    }

                    DeletNotification(ID);
                    break;
                case PushNotificationCategory.TuInfo:      
                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("//profile");
                    });

                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                    {
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await AlertManager.ShowAlert(title, message, AppResources.StringOK);
                        });
                    }

                    DeletNotification(ID);
                    break;
                case PushNotificationCategory.MisGustos:
                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("//mytastes");
                    });

                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                    {
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await AlertManager.ShowAlert(title, message, AppResources.StringOK);
                        });
                    }

                    DeletNotification(ID);
                    break;
                case PushNotificationCategory.TeSugiero:
                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("//suggest");
                    });
                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                    {
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await AlertManager.ShowAlert(title, message, AppResources.StringOK);
                        });
                    }

                    DeletNotification(ID);
                    break;
                case PushNotificationCategory.TuInfoConfig:
                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("//cofig");
                    });

                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                    {
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await AlertManager.ShowAlert(title, message, AppResources.StringOK);
                        });
                    }

                    DeletNotification(ID);
                    break;
                // Stores the recipe category selection in settings first, then navigates to
                // recipes. Unlike the other cases, it shows no alert and deletes nothing.
                case PushNotificationCategory.GeofencePesto:

                    LanbeLia.Helpers.AppMobileSettings.OnRecipesByCategory = true;
                    LanbeLia.Helpers.AppMobileSettings.OnRecipeCategoryId = "2"; //Pesto
                    LanbeLia.Helpers.AppMobileSettings.OnRecipeSubCategoryUrl = "pesto";

                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("//recipes");
                    });
                    break;

                // A blank itemid does nothing at all. This case never alerts and never deletes the
                // notification, whether or not there is internet.
                case PushNotificationCategory.RecetaDetalle:

                    if (!string.IsNullOrWhiteSpace(itemid))
                    {
                        if (Caldeno.App.IsInternetAvailable)
                        {
                            Device.InvokeOnMainThreadAsync(async () =>
                            {
                                // Pushes the detail page onto the current navigation stack instead
                                // of switching the Shell route.
                                await Shell.Current.Navigation.PushAsync(new RecipeDetailsPage(itemid));
                            });
                         }
                        else
                        {
                            // Without internet, only the no-internet alert is shown, and the item
                            // is not opened later.
                            AlertManager.NoInternetAlert();
                        }                     
                    }
                    break;
                // Any other defined category goes to the home route with the usual alert and
                // deletion.
                default:
                    Device.InvokeOnMainThreadAsync(async () =>
                    {
                        await Shell.Current.GoToAsync("//home");
                    });

                    if (!string.IsNullOrEmpty(title) && !string.IsNullOrEmpty(message))
                    {
                        Device.InvokeOnMainThreadAsync(async () =>
                        {
                            await AlertManager.ShowAlert(title, message, AppResources.StringOK);
                        });
                    }

                    DeletNotification(ID);
                    break;
            }
        }

        public static void DeletNotification(string ID)
        {
            // The null-conditional call skips deletion when the platform has no
            // IPushNotificationService registered.
            DependencyService.Get<IPushNotificationService>()?.DeleteNotificationFromNotificationCenter(ID);
        }
        
        public static void UpdateIconBadgeValue(string iconnumberString, bool changeOnNavigationBar = false)
        {
            // A failed parse leaves 0, so empty or non-numeric input resets the badge to 0. A
            // negative value such as "-3" fails the check below and keeps the old badge.
            Int32.TryParse(iconnumberString, out int iconnumber);

            if (iconnumber >= 0)
            {
                LanbeLia.Helpers.AppMobileSettings.IconNotificationBadge = iconnumber;
            }
        }
    }
}
