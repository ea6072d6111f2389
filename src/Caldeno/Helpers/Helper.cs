/*
 * Static helpers for a permission check-and-request, e-mail and password validation, loading the
 * store list from an embedded JSON resource, and choosing geofence notification text. The two
 * validators are string extension methods that return a bool and report a Spanish message through
 * an out parameter. GetGeofenceRandomMessage relies on GetMessageID, which rotates a persisted id
 * in AppMobileSettings, so successive notifications cycle through five texts. GetRamdomValue keeps
 * its own static state in prevRvalue and seed.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;
using Caldeno.Resx;
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using UXDivers.Artina.Shared.Base.Interfaces;
using System.Reflection;
using System.IO;
using Newtonsoft.Json;
using Caldeno.Models.Api;
using Caldeno.Models;

namespace Caldeno.Helpers
{
    public static class Helper
    {

        /// <summary>
        /// The permission is requested only when the current status is not Granted, and the final
        /// status is returned, which may still be a refusal.
        /// </summary>
        public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
                where T : BasePermission
        {
            var status = await permission.CheckStatusAsync();

            if (status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }

            return status;
        }

        public static bool ValidateEmail(this string email, out string ErrorMessage)
        {
            string mail = email;
            // Cleared first, so a successful validation always leaves the message empty.
            ErrorMessage = string.Empty;
            if (string.IsNullOrWhiteSpace(mail))
            {
                ErrorMessage = "Correo Electrónico es requerido";
                return false;
            }
            // Accepts either a quoted local part or an unquoted one that starts and ends with a
            // letter or digit and has no two dots in a row. The domain is either four bracketed
            // groups of 1 to 3 digits, or dot-separated labels ending in a final label of 2 to 24
            // characters.
            var ExpMail = @"^(?("")("".+?(?<!\\)""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9][\-a-z0-9]{0,22}[a-zA-Z0-9]))$";
            if (!Regex.IsMatch(mail, ExpMail))
            {
                ErrorMessage = "El formato del Correo Eléctrónico no es válido";
                return false;
            }
            return true;
        }

        public static bool ValidatePassword(this string password, string passwordString, out string ErrorMessage)
        {
            string pass = password;
            ErrorMessage = string.Empty;
            if (string.IsNullOrWhiteSpace(pass))
            {
                // passwordString serves as the field label in the message, so "Contraseña" yields
                // "Contraseña es requerida".
                ErrorMessage = passwordString + " es requerida";
                return false;
            }
            // Requires 8 to 16 characters that are ASCII letters or digits only, with at least one
            // digit and one uppercase letter. "Abcdefg1" passes, while "abcdefg1" and "Abcdefg1!"
            // fail.
            var ExpPass = @"^(?=.*[0-9]+.*)(?=.*[A-Z]+.*)[0-9a-zA-Z]{8,16}$";
            if (!Regex.IsMatch(pass, ExpPass))
            {
                ErrorMessage = "El formato de la "+passwordString?.ToLower()+" no es válido. Debe ser de mínimo 8 posiciones y un máximo de 16, contener una letra mayúscula y un número.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null on any failure. A missing resource leaves stream null so the StreamReader
        /// throws, and malformed JSON also throws. Both are swallowed by the catch, and a missing
        /// root key also yields null.
        /// </summary>
        public static List<TiendaModel> LocalJson()
        {
            try
            {
                var assembly = typeof(Helper).GetTypeInfo().Assembly;
                // The manifest resource name must match exactly, including the namespace-derived
                // prefix.
                Stream stream = assembly.GetManifestResourceStream("Caldeno.Tiendas.stores.json");
                string text = "";
                using (var reader = new StreamReader(stream))
                {
                    text = reader.ReadToEnd();
                }

                var json = JsonConvert.DeserializeObject<TiendasModel>(text);
                return json.TiendasPestoGeolocalizacion;
            }
            catch
            {

            }
            return null;
        }

        /// <summary>
        /// Ids 2 to 5 pick their own message. Any other id, including 1, falls to the default. Ids
        /// 3 to 5 also set an ItemId.
        /// </summary>
        public static LocalNotificationInfo GetGeofenceRandomMessage()
        {
            var id = GetMessageID();
            switch (id)
            {
                case 2:
                    return new LocalNotificationInfo()
                    {
                        Title = AppResources.TitleGeofencePushNotification,
                        Message = AppResources.Message2GeofencePushNotification,
                        SummaryMessage = AppResources.Message2GeofencePushNotificationSummary,
                        Category = "14"
                    };

                case 3:
                    return new LocalNotificationInfo()
                    {
                        Title = AppResources.TitleGeofencePushNotification,
                        Message = AppResources.Message3GeofencePushNotification,
                        SummaryMessage = AppResources.Message3GeofencePushNotificationSummary,
                        Category = "16",
                        ItemId = "29"
                    };

                case 4:
                    return new LocalNotificationInfo()
                    {
                        Title = AppResources.TitleGeofencePushNotification,
                        Message = AppResources.Message4GeofencePushNotification,
                        SummaryMessage = AppResources.Message4GeofencePushNotificationSummary,
                        Category = "16",
                        ItemId = "30"
                    };

                case 5:
                    return new LocalNotificationInfo()
                    {
                        Title = AppResources.TitleGeofencePushNotification,
                        Message = AppResources.Message5GeofencePushNotification,
                        SummaryMessage = AppResources.Message5GeofencePushNotificationSummary,
                        Category = "16",
                        ItemId = "31"
                    };

                default:
                    return new LocalNotificationInfo()
                    {
                        Title = AppResources.TitleGeofencePushNotification,
                        Message = AppResources.Message1GeofencePushNotification,
                        SummaryMessage = AppResources.Message1GeofencePushNotificationSummary,
                        Category = "14"
                    };
            }
        }

        /// <summary>
        /// Starts at 5, outside the 1-to-4 range that rand.Next(1, 5) produces, so the first call
        /// never needs to redraw.
        /// </summary>
        static int prevRvalue = 5;
        static int seed = Environment.TickCount;

        /// <summary>
        /// Returns the stored id and then advances it, so stored 1 returns 1 and stores 2, and
        /// stored 5 returns 5 and resets to 1. The cycle is therefore 1, 2, 3, 4, 5, 1. A stored 0
        /// is returned and incremented. A value above 5 is returned and reset to 1.
        /// </summary>
        public static int GetMessageID()
        {
            var messageId = LanbeLia.Helpers.AppMobileSettings.GeofenceNotificationMessageId;
            if (LanbeLia.Helpers.AppMobileSettings.GeofenceNotificationMessageId < 5)
            {
                LanbeLia.Helpers.AppMobileSettings.GeofenceNotificationMessageId++;
                return messageId;
            }

            LanbeLia.Helpers.AppMobileSettings.GeofenceNotificationMessageId=1;
            return messageId;            
        }

        /// <summary>
        /// Metodo para obtener un numero aleatorio do not delete
        /// </summary>
        /// <returns>Numero random</returns>
        public static int GetRamdomValue()
        {
            // The generator is reseeded from the tick count on every call, so results range from 1
            // to 4. The loop redraws until the value differs from the previous one: with a
            // previous value of 3, a draw of 3 is repeated until 1, 2 or 4 comes out.
            seed = Environment.TickCount;
            Random rand = new Random(seed);

            int r = rand.Next(1, 5);
            while (prevRvalue == r)
            {
                r = rand.Next(1, 5);
            }

            prevRvalue = r;
            return r;
        }
    }
}
