using System;
using System.Threading.Tasks;
using LanbeLia.Models;
using Xamarin.Forms;

namespace LanbeLia.Services
{
    /// <summary>
    /// Static entry point for sign-in. Every login helper forwards to the platform
    /// IAuthFirebaseManager with a FirebaseSignInMethod and two string slots, and what those slots
    /// mean depends on the method.
    /// </summary>
    public static class AuthFirebaseManager
    {
        static IAuthFirebaseManager _instance;
        /// <summary>
        /// Resolved from DependencyService on first access and then cached. A null result is not
        /// kept, so the lookup repeats until a platform implementation is registered.
        /// </summary>
        public static IAuthFirebaseManager Instance
            => _instance ?? (_instance = DependencyService.Get<IAuthFirebaseManager>());

        /// <summary>
        /// Obtiene el mensaje del error.
        /// </summary>
        /// <returns>The error message.</returns>
        /// <param name="errorCode">Error code.</param>
        public static string GetErrorMessage(string errorCode)
        {
            // Codes not listed below fall through the switch and return an empty string, never
            // null.
            var mensaje = "";

            switch (errorCode)
            {

                case "ERROR_USER_DISABLED": //El usuario ha sido desactivado.
                    mensaje = "Usuario deshabilitado";
                    break;
                case "ERROR_OPERATION_NOT_ALLOWED": //El método no está habilitado.
                    mensaje = "Operación no permitida";
                    break;
                case "ERROR_EMAIL_ALREADY_IN_USE":
                    mensaje = "Correo electrónico ya está en uso";
                    break;
                case "ERROR_INVALID_EMAIL":
                    mensaje = "Correo electrónico no válido";
                    break;
                case "ERROR_WRONG_PASSWORD":
                // Wrong password and unknown user share one message, so the text does not tell
                // which of the two happened.
                case "ERROR_USER_NOT_FOUND":
                    mensaje = "Usuario y/o contraseña no válidos";
                    break;
                case "ERROR_TOO_MANY_REQUESTS":
                    mensaje = "Se han realizado muchos intentos";
                    break;
                case "ERROR_CREDENTIAL_ALREADY_IN_USE":
                    mensaje = "Cuenta ya esta en uso con otro proveedor";
                    break;
                case "ERROR_NETWORK_ERROR":
                    mensaje = "Error de red";
                    break;
                case "ERROR_USER_TOKEN_EXPIRED":
                    mensaje = "Tu sessión ha caducado";
                    break;
                case "ERROR_WEAK_PASSWORD":
                    mensaje = "Contraseña debil";
                    break;
                case "ERROR_INVALID_PHONE_NUMBER":
                    mensaje = "Número telefónico no válido";
                    break;
                case "ERROR_INVALID_VERIFICATION_CODE":
                    mensaje = "Código de verificación no válido";
                    break;
                case "ERROR_CAPTCHA_CHECK_FAILED":
                    mensaje = "Fallo en código de verificaación";
                    break;
                case "ERROR_WEB_NETWORK_REQUEST_FAILED":
                    mensaje = "Solicitud web fallida";
                    break;
                case "ERROR_INTERNAL_ERROR":
                    mensaje = "Error de red interno";
                    break;
            }

            return mensaje;
        }
        /// <summary>
        /// Obtiene el mensaje del error.
        /// </summary>
        /// <returns>The error message.</returns>
        /// <param name="errorCode">Error code.</param>
        public static string GetErrorMessage(long errorCode)
        {
            var mensaje = "";

            // Each numeric code maps to the same Spanish text as its string counterpart above, in
            // the same order. Keep both tables in step when adding a message.
            switch (errorCode)
            {
                case 17005: //El usuario ha sido desactivado.
                    mensaje = "Usuario deshabilitado";
                    break;
                case 17006: //El método no está habilitado.
                    mensaje = "Operación no permitida";
                    break;
                case 17007:
                    mensaje = "Correo electrónico ya está en uso";
                    break;
                case 17008:
                    mensaje = "Correo electrónico no válido";
                    break;
                case 17009:
                // Shares its message with 17009, matching the paired string cases.
                case 17011:
                    mensaje = "Usuario y/o contraseña no válidos";
                    break;
                case 17010:
                    mensaje = "Se han realizado muchos intentos";
                    break;
                case 17012:
                    mensaje = "Cuenta ya esta en uso con otro proveedor";
                    break;
                case 17020:
                    mensaje = "Error de red";
                    break;
                case 17021:
                    mensaje = "Tu sessión ha caducado";
                    break;
                case 17026:
                    mensaje = "Contraseña debil";
                    break;
                case 17042:
                    mensaje = "Número telefónico no válido";
                    break;
                case 17044:
                    mensaje = "Código de verificación no válido";
                    break;
                case 17056:
                    mensaje = "Fallo en código de verificaación";
                    break;
                case 17061:
                    mensaje = "Solicitud web fallida";
                    break;
                case 17062:
                    mensaje = "Error de red interno";
                    break;
            }

            return mensaje;
        }
        /// <summary>
        /// Obtiene el mensaje del error.
        /// </summary>
        /// <returns>The error message.</returns>
        /// <param name="errorCode">Error code.</param>
        public static string GetErrorMessage(int errorCode)
        {
            // Widened to long so int and long codes use one table. For example, 17020 as an int
            // gives "Error de red".
            return GetErrorMessage((long)errorCode);
        }

        #region Login methods

        /// <summary>
        /// Register with email and password async.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="password">Password.</param>
        public static async Task<FirebaseLoginResponse> RegisterWithEmailAndPasswordAsync(string email, string password)
        {
            // Registration reuses SignInAsync; only the method value separates it from an email
            // login.
            return await Instance.SignInAsync(FirebaseSignInMethod.Register, email, password);
        }

        /// <summary>
        /// Login with email and password async.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="password">Password.</param>
        public static async Task<FirebaseLoginResponse> LoginWithEmailAndPasswordAsync(string email, string password)
        {
            return await Instance.SignInAsync(FirebaseSignInMethod.EmailAndPassword, email, password);
        }

        /// <summary>
        /// Login with email and link async.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="link">Link.</param>
        public static async Task<FirebaseLoginResponse> LoginWithEmailAndLinkAsync(string email, string link)
        {
            // The link goes in the slot that email sign-in uses for the password.
            return await Instance.SignInAsync(FirebaseSignInMethod.EmailLink, email, link);
        }

        /// <summary>
        /// Login with phone number async.
        /// </summary>
        /// <param name="verificationId">Verification identifier.</param>
        /// <param name="verificationCode">Verification code.</param>
        public static async Task<FirebaseLoginResponse> LoginWithPhoneNumberAsync(string verificationId, string verificationCode)
        {
            // Phone sign-in passes the verification id and code in the email and password slots.
            return await Instance.SignInAsync(FirebaseSignInMethod.PhoneNumber, verificationId, verificationCode);
        }

        /// <summary>
        /// Login with google async.
        /// </summary>
        /// <param name="idToken">Identifier token.</param>
        /// <param name="accessToken">Access token.</param>
        public static async Task<FirebaseLoginResponse> LoginWithGoogleAsync(string idToken, string accessToken = null)
        {
            // accessToken defaults to null, so Google sign-in can go with the id token alone.
            return await Instance.SignInAsync(FirebaseSignInMethod.Google, idToken, accessToken);
        }

        /// <summary>
        /// Login with facebook async.
        /// </summary>
        /// <param name="accessToken">Access token.</param>
        public static async Task<FirebaseLoginResponse> LoginWithFacebookAsync(string accessToken)
        {
            // Facebook needs only the access token; the second slot is always null.
            return await Instance.SignInAsync(FirebaseSignInMethod.Facebook, accessToken, null);
        }

        /// <summary>
        /// Login with twitter async.
        /// </summary>
        /// <param name="token">Token.</param>
        /// <param name="secret">Secret.</param>
        public static async Task<FirebaseLoginResponse> LoginWithTwitterAsync(string token, string secret)
        {
            return await Instance.SignInAsync(FirebaseSignInMethod.Twitter, token, secret);
        }

        /// <summary>
        /// Login with linked in async.
        /// </summary>
        /// <param name="email">Email.</param>
        /// <param name="password">Password.</param>
        public static async Task<FirebaseLoginResponse> LoginWithLinkedInAsync(string email, string password)
        {
            return await Instance.SignInAsync(FirebaseSignInMethod.LinkedIn, email, password);
        }

        /// <summary>
        /// Login with microsoft async.
        /// </summary>
        /// <param name="idToken">Identifier token.</param>
        /// <param name="accessToken">Access token.</param>
        public static async Task<FirebaseLoginResponse> LoginWithMicrosoftAsync(string idToken, string accessToken)
        {
            return await Instance.SignInAsync(FirebaseSignInMethod.Microsoft, idToken, accessToken);
        }

        /// <summary>
        /// Login with apple async.
        /// </summary>
        /// <param name="idToken">Identifier token.</param>
        /// <param name="accessToken">Access token.</param>
        public static async Task<FirebaseLoginResponse> LoginWithAppleAsync(string idToken, string accessToken)
        {
            return await Instance.SignInAsync(FirebaseSignInMethod.Apple, idToken, accessToken);
        }

        /// <summary>
        /// Login as guest async.
        /// </summary>
        public static async Task<FirebaseLoginResponse> LoginAsGuestAsync()
        {
            // Guest sign-in sends no credentials: both slots are null.
            return await Instance.SignInAsync(FirebaseSignInMethod.Guest, null, null);
        }

        #endregion


        #region Database

        /// <summary>
        /// Gers the user info async.
        /// </summary>
        /// <param name="userid">Userid.</param>
        /// <param name="OnCompleted">On completed.</param>
        public static async void GerUserInfoAsync(string userid, Action<Caldeno.Models.CaldeNoFirebaseUser> OnCompleted)
        {
            // Any exception from the lookup is caught and dropped. The method is async void, so
            // callers cannot await it or see a failure.
            try
            {
                await DBFirebaseManager.Instance.GetUserInfo(userid, OnCompleted);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
