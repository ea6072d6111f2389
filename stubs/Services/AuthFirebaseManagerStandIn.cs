// Stands in for Firebase Authentication as the Android part implements IAuthFirebaseManager over it
// (Droid AuthFirebaseManagerImpl): the users (e-mail and password, anonymous, or a Google, Facebook or
// Apple identity) are kept in memory for the process. The signed-in user is kept in the device's
// storage, as Firebase keeps it there, so a phone with cleared storage starts signed out. Failures carry
// Firebase's error codes, which the app's AuthFirebaseManager.GetErrorMessage turns into its texts.
// Password-reset e-mails are kept in ResetCodes, where the host and a test read the code and the link.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Caldeno.Models;
using Caldeno.Resx;
using LanbeLia.Models;
using LanbeLia.Services;
using Newtonsoft.Json.Linq;
using Xamarin.Essentials;

namespace Caldeno.Services.Stub
{
    public class AuthFirebaseManagerStandIn : IAuthFirebaseManager
    {
        const string CurrentUserKey = "firebase_auth_current_user";
        static readonly TimeSpan ResetCodeLifetime = TimeSpan.FromHours(1);

        readonly object gate = new object();
        /// <summary>
        /// Unlike Firebase, whose accounts live on its servers, these users last only as long as
        /// the process, while the signed-in uid in Preferences outlives it. After a restart with
        /// storage intact, CurrentUser finds no user for that uid and gives null, so the app starts
        /// signed out and earlier accounts are gone.
        /// </summary>
        readonly Dictionary<string, User> users = new Dictionary<string, User>();
        readonly List<PasswordResetCode> resetCodes = new List<PasswordResetCode>();

        /// <summary>
        /// A Firebase user: its password when it has one, and its identities at the sign-in
        /// services (provider id, the account's id there).
        /// </summary>
        public class User
        {
            public string Uid { get; set; }
            public string Email { get; set; }
            public string Password { get; set; }
            public string DisplayName { get; set; }
            public string PhotoUrl { get; set; }
            public string PhoneNumber { get; set; }
            public bool IsAnonymous { get; set; }
            public Dictionary<string, string> Identities { get; } = new Dictionary<string, string>();
            /// <summary>
            /// How the user last signed in: the ID token's firebase.sign_in_provider.
            /// </summary>
            public string SignInProvider { get; set; }
        }

        /// <summary>
        /// A password-reset e-mail as sent: to whom, the code and the link that carries it.
        /// </summary>
        public class PasswordResetCode
        {
            public string Email { get; set; }
            public string Code { get; set; }
            public string Link { get; set; }
            public DateTime ExpiresAt { get; set; }
            public bool Used { get; set; }
        }

        class FirebaseAuthException : Exception
        {
            public FirebaseAuthException(string errorCode, string message) : base(message)
            {
                ErrorCode = errorCode;
            }

            public string ErrorCode { get; }
        }

        public IReadOnlyList<User> Users
        {
            get { lock (gate) return users.Values.ToList(); }
        }

        public IReadOnlyList<PasswordResetCode> ResetCodes
        {
            get { lock (gate) return resetCodes.ToList(); }
        }

        public User CurrentUser
        {
            get
            {
                var uid = Preferences.Get(CurrentUserKey, (string)null);
                lock (gate)
                {
                    return uid != null && users.TryGetValue(uid, out var user) ? user : null;
                }
            }
        }

        public bool HasCurrentUser => CurrentUser != null;
        public string CurrentUserId => CurrentUser?.Uid;
        public string CurrentUserEmail => CurrentUser?.Email;
        public string CurrentUserDisplayname => CurrentUser?.DisplayName;
        public string CurrentUserPhotoUrl => CurrentUser?.PhotoUrl;
        public string CurrentUserPhonenumber => CurrentUser?.PhoneNumber;

        public async Task<FirebaseLoginResponse> SignInAsync(FirebaseSignInMethod type, string param1, string param2 = null)
        {
            try
            {
                User user;
                switch (type)
                {
                    case FirebaseSignInMethod.Guest:
                        user = SignInAnonymously();
                        break;
                    case FirebaseSignInMethod.Register:
                        user = CreateUser(param1, param2);
                        break;
                    case FirebaseSignInMethod.EmailAndPassword:
                        user = SignInWithPassword(param1, param2);
                        break;
                    case FirebaseSignInMethod.Google:
                        user = SignInWithCredential("google.com", param1);
                        break;
                    case FirebaseSignInMethod.Facebook:
                        user = SignInWithCredential("facebook.com", param1);
                        break;
                    case FirebaseSignInMethod.Apple:
                        user = SignInWithCredential("apple.com", param1);
                        break;
                    default:
                        // No other sign-in method is enabled in this project.
                        throw new FirebaseAuthException("ERROR_OPERATION_NOT_ALLOWED", "This operation is not allowed. You must enable this service in the console.");
                }
                if (user == null)
                {
                    return FirebaseLoginResponse.ErrorResponse(AppResources.NoCreatedUser);
                }
                var token = CreateIdToken(user);
                return FirebaseLoginResponse.CreateResponse(new FirebaseUser
                {
                    AccessToken = token,
                    IdToken = token,
                    Email = user.Email,
                    Id = user.Uid,
                    DisplayName = user.DisplayName,
                    PhoneNumber = user.PhoneNumber,
                    PhotoUrl = user.PhotoUrl,
                    ProviderId = "firebase",
                    UserType = type
                });
            }
            catch (FirebaseAuthException fe)
            {
                return FirebaseLoginResponse.ErrorResponse(AuthFirebaseManager.GetErrorMessage(fe.ErrorCode));
            }
            catch (Exception exc)
            {
                return FirebaseLoginResponse.ErrorResponse($"Error: {exc.Message}");
            }
        }

        User SignInAnonymously()
        {
            // As Firebase does, a guest already signed in stays the same anonymous user.
            var current = CurrentUser;
            if (current?.IsAnonymous == true)
            {
                return SignInAs(current, "anonymous");
            }
            return SignInAs(AddUser(new User { IsAnonymous = true }), "anonymous");
        }

        User CreateUser(string email, string password)
        {
            CheckNotEmpty(email);
            CheckNotEmpty(password);
            CheckEmail(email);
            if (password.Length < 6)
            {
                throw new FirebaseAuthException("ERROR_WEAK_PASSWORD", "The given password is invalid. [ Password should be at least 6 characters ]");
            }
            lock (gate)
            {
                if (FindByEmail(email) != null)
                {
                    throw new FirebaseAuthException("ERROR_EMAIL_ALREADY_IN_USE", "The email address is already in use by another account.");
                }
                return SignInAs(AddUser(new User { Email = email.Trim().ToLowerInvariant(), Password = password }), "password");
            }
        }

        User SignInWithPassword(string email, string password)
        {
            CheckNotEmpty(email);
            CheckNotEmpty(password);
            CheckEmail(email);
            User user;
            lock (gate)
            {
                user = FindByEmail(email);
            }
            if (user == null)
            {
                throw new FirebaseAuthException("ERROR_USER_NOT_FOUND", "There is no user record corresponding to this identifier. The user may have been deleted.");
            }
            if (user.Password == null || user.Password != password)
            {
                throw new FirebaseAuthException("ERROR_WRONG_PASSWORD", "The password is invalid or the user does not have a password.");
            }
            return SignInAs(user, "password");
        }

        /// <summary>
        /// The credential is the token a sign-in stand-in handed out; the account comes from it.
        /// A new account becomes a new user, unless its e-mail already belongs to another user.
        /// </summary>
        User SignInWithCredential(string provider, string token)
        {
            var account = IdTokens.Read(token);
            var accountId = (string)account?["sub"];
            if (string.IsNullOrEmpty(accountId))
            {
                throw new FirebaseAuthException("ERROR_INVALID_CREDENTIAL", "The supplied auth credential is malformed or has expired.");
            }
            lock (gate)
            {
                var user = users.Values.FirstOrDefault(u => u.Identities.TryGetValue(provider, out var id) && id == accountId);
                if (user == null)
                {
                    var email = (string)account["email"];
                    if (!string.IsNullOrEmpty(email) && FindByEmail(email) != null)
                    {
                        throw new FirebaseAuthException("ERROR_ACCOUNT_EXISTS_WITH_DIFFERENT_CREDENTIAL", "An account already exists with the same email address but different sign-in credentials. Sign in using a provider associated with this email address.");
                    }
                    user = AddUser(new User { Email = email?.ToLowerInvariant(), DisplayName = (string)account["name"], PhotoUrl = (string)account["picture"] });
                    user.Identities[provider] = accountId;
                }
                return SignInAs(user, provider);
            }
        }

        User AddUser(User user)
        {
            user.Uid = Guid.NewGuid().ToString("N").Substring(0, 28);
            lock (gate)
            {
                users[user.Uid] = user;
            }
            return user;
        }

        User SignInAs(User user, string provider)
        {
            user.SignInProvider = provider;
            Preferences.Set(CurrentUserKey, user.Uid);
            return user;
        }

        User FindByEmail(string email)
        {
            var normalized = email.Trim().ToLowerInvariant();
            return users.Values.FirstOrDefault(u => u.Email == normalized);
        }

        static void CheckNotEmpty(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                // Firebase's SDK refuses an empty argument before any request.
                throw new ArgumentException("Given String is empty or null");
            }
        }

        static void CheckEmail(string email)
        {
            if (!Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$"))
            {
                throw new FirebaseAuthException("ERROR_INVALID_EMAIL", "The email address is badly formatted.");
            }
        }

        /// <summary>
        /// A fresh ID token, as GetIdTokenAsync(true) gives: user_id and sub are the user id, with
        /// the e-mail, name and picture when the user has them.
        /// </summary>
        static string CreateIdToken(User user)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var payload = new JObject
            {
                ["iss"] = "https://securetoken.google.com/caldeno",
                ["aud"] = "caldeno",
                ["user_id"] = user.Uid,
                ["sub"] = user.Uid,
                ["iat"] = now,
                ["exp"] = now + 3600
            };
            IdTokens.AddIfSet(payload, "email", user.Email);
            IdTokens.AddIfSet(payload, "name", user.DisplayName);
            IdTokens.AddIfSet(payload, "picture", user.PhotoUrl);
            payload["firebase"] = new JObject { ["sign_in_provider"] = user.SignInProvider };
            return IdTokens.Create(payload);
        }

        public async Task<string> GetCurrentUserIdToken()
        {
            var user = CurrentUser;
            return user == null ? null : CreateIdToken(user);
        }

        public async Task<bool> LogOutAsync() => LogOut();

        public bool LogOut()
        {
            Preferences.Remove(CurrentUserKey);
            return true;
        }

        /// <summary>
        /// Display name and photo go on the user when given; the rest goes to the user's record in
        /// the database through IDBFirebaseManager, as the Android code does.
        /// </summary>
        public async Task<bool> UpdateCurrentUserInformationAsync(string displayName = "", string photoUrl = "", string name = "", string fatherlastname = "", string motherlastname = "", string email = "", string phonenumber = "", string gender = "", string birthdate = "", string mytastes = "", string canchangebirthdate = "", bool ignoreEmptyAndNulls = false)
        {
            var user = CurrentUser;
            if (user != null && !string.IsNullOrWhiteSpace(displayName))
            {
                user.DisplayName = displayName;
            }
            if (user != null && !string.IsNullOrWhiteSpace(photoUrl))
            {
                user.PhotoUrl = photoUrl;
            }
            try
            {
                await DBFirebaseManager.Instance.UpdateUserInfo(new CaldeNoFirebaseUser
                {
                    Id = user?.Uid,
                    Email = email,
                    PhoneNumber = phonenumber,
                    Name = name,
                    FatherLastName = fatherlastname,
                    MotherLastName = motherlastname,
                    Gender = gender,
                    BirthDate = birthdate,
                    MyTastes = mytastes,
                    CanChangeBirthDateString = canchangebirthdate
                }, ignoreEmptyAndNulls, null);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public CaldeNoFirebaseUser GetCurrentUser()
        {
            var user = CurrentUser;
            return new CaldeNoFirebaseUser
            {
                Id = user?.Uid,
                DisplayName = user?.DisplayName,
                Email = user?.Email,
                PhotoUrl = user?.PhotoUrl,
                PhoneNumber = user?.PhoneNumber,
                ProviderId = user == null ? null : "firebase"
            };
        }

        /// <summary>
        /// Sends the reset e-mail: here, keeps its code and link in ResetCodes. False for an
        /// unknown or malformed e-mail.
        /// </summary>
        public async Task<bool> SendResetPasswordAsync(string email)
        {
            try
            {
                CheckNotEmpty(email);
                CheckEmail(email);
                lock (gate)
                {
                    var user = FindByEmail(email);
                    if (user == null)
                    {
                        throw new FirebaseAuthException("ERROR_USER_NOT_FOUND", "There is no user record corresponding to this identifier. The user may have been deleted.");
                    }
                    var code = IdTokens.Opaque();
                    resetCodes.Add(new PasswordResetCode
                    {
                        Email = user.Email,
                        Code = code,
                        // The action link, handled in the app (the settings' url https://links.example/4Yif).
                        Link = "https://links.example/__/auth/action?mode=resetPassword&oobCode=" + Uri.EscapeDataString(code) + "&continueUrl=" + Uri.EscapeDataString("https://links.example/4Yif"),
                        ExpiresAt = DateTime.UtcNow + ResetCodeLifetime
                    });
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<(bool passed, string error)> VerifyResetPasswordAsync(string code)
        {
            try
            {
                FindResetCode(code);
                return (true, null);
            }
            catch (FirebaseAuthException fe) when (fe.ErrorCode == "ERROR_EXPIRED_ACTION_CODE")
            {
                return (false, "El código ha expirado");
            }
            catch (Exception)
            {
                return (false, "Hubo un error al confirmar el cambio de contraseña");
            }
        }

        public async Task<(bool passed, string error)> ConfirmResetPasswordAsync(string code, string newPassword)
        {
            try
            {
                lock (gate)
                {
                    var reset = FindResetCode(code);
                    CheckNotEmpty(newPassword);
                    if (newPassword.Length < 6)
                    {
                        throw new FirebaseAuthException("ERROR_WEAK_PASSWORD", "The given password is invalid. [ Password should be at least 6 characters ]");
                    }
                    FindByEmail(reset.Email).Password = newPassword;
                    reset.Used = true;
                }
                return (true, null);
            }
            catch (FirebaseAuthException fe) when (fe.ErrorCode == "ERROR_EXPIRED_ACTION_CODE")
            {
                return (false, "El código ha expirado");
            }
            catch (Exception)
            {
                return (false, "Hubo un error al intentar cambiar la contraseña");
            }
        }

        PasswordResetCode FindResetCode(string code)
        {
            lock (gate)
            {
                var reset = resetCodes.FirstOrDefault(c => c.Code == code);
                if (reset == null || reset.Used || FindByEmail(reset.Email) == null)
                {
                    throw new FirebaseAuthException("ERROR_INVALID_ACTION_CODE", "The action code is invalid. This can happen if the code is malformed, expired, or has already been used.");
                }
                if (reset.ExpiresAt < DateTime.UtcNow)
                {
                    throw new FirebaseAuthException("ERROR_EXPIRED_ACTION_CODE", "The action code has expired.");
                }
                return reset;
            }
        }

        /// <summary>
        /// Signs in again with e-mail and password; a failure passes Firebase's own message on.
        /// </summary>
        public void ReauthenticateUser(string email, string password, Action<bool, string> completion)
        {
            try
            {
                // Unlike Firebase's reauthentication, which fails with a user-mismatch error when
                // the credentials belong to another account, this signs in as whichever user
                // matches. A different e-mail therefore makes that user the current one, and no
                // signed-in user is needed beforehand.
                SignInWithPassword(email, password);
                completion?.Invoke(true, null);
            }
            // The Android listener's texts for 17009 and 17011.
            catch (FirebaseAuthException fe) when (fe.ErrorCode == "ERROR_WRONG_PASSWORD")
            {
                completion?.Invoke(false, "Contraseña actual no válida");
            }
            catch (FirebaseAuthException fe) when (fe.ErrorCode == "ERROR_USER_NOT_FOUND")
            {
                completion?.Invoke(false, "Correo no válido");
            }
            catch (Exception e)
            {
                completion?.Invoke(false, e.Message);
            }
        }

        /// <summary>
        /// Nothing happens with nobody signed in. A failure reports false with Firebase's message.
        /// </summary>
        public void UpdatePassword(string newPassword, Action<bool, string> completion)
        {
            var (result, error) = SetPassword(newPassword);
            if (CurrentUser != null)
            {
                completion?.Invoke(result, error);
            }
        }

        public async Task<(bool result, string error)> ReauthenticateUserAsync(string email, string password)
        {
            try
            {
                // As in ReauthenticateUser, matching credentials for another account make that
                // account the current user rather than failing.
                SignInWithPassword(email, password);
                return (true, null);
            }
            catch (Exception)
            {
                return (false, "Error");
            }
        }

        public async Task<(bool result, string error)> UpdatePasswordAsync(string newPassword) => SetPassword(newPassword);

        (bool result, string error) SetPassword(string newPassword)
        {
            var user = CurrentUser;
            if (user == null)
            {
                return (false, "Error");
            }
            if (string.IsNullOrEmpty(newPassword) || newPassword.Length < 6)
            {
                return (false, "The given password is invalid. [ Password should be at least 6 characters ]");
            }
            user.Password = newPassword;
            return (true, null);
        }
    }
}
