/*
 * Wraps the Android Firebase Auth singleton behind IAuthFirebaseManager, so shared code can read
 * the signed-in user, sign in, sign out, reset passwords and update the profile. Each user
 * property reads FirebaseAuth.Instance.CurrentUser first and falls back to the first ProviderData
 * entry. Most operations bridge a Firebase task into a .NET Task through a TaskCompletionSource,
 * turning cancellation and faults into false or a (false, message) pair instead of throwing.
 * SignInAsync turns the chosen method into either a direct auth result or a credential, and both
 * paths end in one overload that builds the FirebaseLoginResponse. The callback-based
 * reauthentication shares the _reauthenticateCompletion field between ReauthenticateUser and
 * SignInCompletion, so the callback must be stored before the sign-in starts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Firebase.Auth;
using Caldeno.Models;
using Caldeno.Resx;
using LanbeLia.Models;
using LanbeLia.Services;
using FirebaseUser = LanbeLia.Models.FirebaseUser;

namespace LanbeLia.Droid.Services
{
    public class AuthFirebaseManagerImpl: IAuthFirebaseManager
    {
        /// <summary>
        /// True only when the Auth instance exists and a user is signed in; it does not check
        /// whether that user's token is still valid.
        /// </summary>
        public bool HasCurrentUser =>
            FirebaseAuth.Instance?.CurrentUser != null;

        /// <summary>
        /// Prefers the user's own Uid when it is not blank; otherwise takes the Uid of the first
        /// ProviderData entry. Example: with Uid "" and a provider entry whose Uid is "p1", the
        /// result is "p1". With no signed-in user, the result is null.
        /// </summary>
        public string CurrentUserId =>
            FirebaseAuth.Instance?.CurrentUser != null && !string.IsNullOrWhiteSpace(FirebaseAuth.Instance?.CurrentUser?.Uid)
                ? FirebaseAuth.Instance?.CurrentUser?.Uid
                : FirebaseAuth.Instance?.CurrentUser?.ProviderData?.FirstOrDefault()?.Uid;

        /// <summary>
        /// Same fallback rule as CurrentUserId: a blank Email on the user falls through to the
        /// first provider's Email, and the result is null when no user is signed in.
        /// </summary>
        public string CurrentUserEmail =>
            FirebaseAuth.Instance?.CurrentUser != null && !string.IsNullOrWhiteSpace(FirebaseAuth.Instance?.CurrentUser?.Email)
                ? FirebaseAuth.Instance?.CurrentUser?.Email
                : FirebaseAuth.Instance?.CurrentUser?.ProviderData?.FirstOrDefault()?.Email;

        public string CurrentUserDisplayname =>
            FirebaseAuth.Instance?.CurrentUser != null && !string.IsNullOrWhiteSpace(FirebaseAuth.Instance?.CurrentUser?.DisplayName)
                ? FirebaseAuth.Instance?.CurrentUser?.DisplayName
                : FirebaseAuth.Instance?.CurrentUser?.ProviderData?.FirstOrDefault()?.DisplayName;

        /// <summary>
        /// The Uri is converted to a string before the blank test, so a null PhotoUrl counts as
        /// blank and the provider's photo is used.
        /// </summary>
        public string CurrentUserPhotoUrl =>
            FirebaseAuth.Instance?.CurrentUser != null && !string.IsNullOrWhiteSpace(FirebaseAuth.Instance?.CurrentUser?.PhotoUrl?.ToString())
                ? FirebaseAuth.Instance?.CurrentUser?.PhotoUrl?.ToString()
                : FirebaseAuth.Instance?.CurrentUser?.ProviderData?.FirstOrDefault()?.PhotoUrl?.ToString();

        public string CurrentUserPhonenumber =>
            FirebaseAuth.Instance?.CurrentUser != null && !string.IsNullOrWhiteSpace(FirebaseAuth.Instance?.CurrentUser?.PhoneNumber)
                ? FirebaseAuth.Instance?.CurrentUser?.PhoneNumber
                : FirebaseAuth.Instance?.CurrentUser?.ProviderData?.FirstOrDefault()?.PhoneNumber;

        /// <summary>
        /// Single slot holding the callback of the most recent ReauthenticateUser call.
        /// SignInCompletion reads it when a sign-in finishes, so if two reauthentications overlap,
        /// both results go to the callback stored last.
        /// </summary>
        private Action<bool, string> _reauthenticateCompletion { get; set; }

        /// <summary>
        /// Returns true when the Firebase send task finishes neither canceled nor faulted, and
        /// false otherwise. Firebase errors are never thrown to the caller.
        /// </summary>
        public Task<bool> SendResetPasswordAsync(string email)
        {
            var tcs = new TaskCompletionSource<bool>();
            // The built settings make the emailed link open inside the app, with both the iOS
            // bundle and the Android package registered to receive it.
            var settings = ActionCodeSettings.NewBuilder();
            settings.SetUrl("https://links.example/4Yif");
            settings.SetHandleCodeInApp(true);
            settings.SetIOSBundleId("com.example.mobile");
            // The second argument asks for the Android app to be installed if missing; the third
            // is the minimum app version string passed as is.
            settings.SetAndroidPackageName("com.example", true, "21");
            FirebaseAuth.Instance?.SendPasswordResetEmailAsync(email, settings.Build()).ContinueWith(async task =>
            {
                if (!task.IsCanceled && !task.IsFaulted)
                    tcs.TrySetResult(true);
                else
                    tcs.TrySetResult(false);
            });
            return tcs.Task;
        }

        /// <summary>
        /// Checks a reset code without changing the password. An expired code gets its own message,
        /// any other fault gets a generic message, cancellation gets a cancel message, and success
        /// returns (true, null).
        /// </summary>
        public Task<(bool Success, string Error)> VerifyResetPasswordAsync(string code)
        {
            var tcs = new TaskCompletionSource<(bool Success, string Error)>();
            FirebaseAuth.Instance?.VerifyPasswordResetCodeAsync(code).ContinueWith(async task =>
            {
                if (task.IsFaulted)
                {
                    // The Firebase exception arrives wrapped in the task's AggregateException, so
                    // the InnerException is tested for the action-code type and its
                    // ERROR_EXPIRED_ACTION_CODE code.
                    if (task.Exception?.InnerException is
                            Firebase.Auth.FirebaseAuthActionCodeException exception
                        && exception.ErrorCode == "ERROR_EXPIRED_ACTION_CODE")
                        tcs.TrySetResult((false, "El código ha expirado"));
                    else
                        tcs.TrySetResult((false, "Hubo un error al confirmar el cambio de contraseña"));
                }
                else if (task.IsCanceled)
                    tcs.TrySetResult((false, "Cancelado"));
                else
                    tcs.TrySetResult((true, null));
            });
            return tcs.Task;
        }

        /// <summary>
        /// Applies the new password for a reset code and maps the outcome like
        /// VerifyResetPasswordAsync. Here cancellation is tested first, though a finished task is
        /// never both canceled and faulted, so the order does not change the result.
        /// </summary>
        public Task<(bool Success, string Error)> ConfirmResetPasswordAsync(string code, string newPassword)
        {
            var tcs = new TaskCompletionSource<(bool Success, string Error)>();
            FirebaseAuth.Instance?.ConfirmPasswordResetAsync(code, newPassword).ContinueWith(async task =>
            {
                if (task.IsCanceled)
                    tcs.TrySetResult((false, "Cancelado"));
                else if (task.IsFaulted)
                {
                    if (task.Exception?.InnerException is
                            Firebase.Auth.FirebaseAuthActionCodeException exception
                        && exception.ErrorCode == "ERROR_EXPIRED_ACTION_CODE")
                        tcs.TrySetResult((false, "El código ha expirado"));
                    else
                        tcs.TrySetResult((false, "Hubo un error al intentar cambiar la contraseña"));
                }
                else
                    tcs.TrySetResult((true, null));
            });
            return tcs.Task;
        }

        /// <summary>
        /// Passing true forces a token refresh, so the caller gets a freshly issued ID token. When
        /// no user is signed in, the null-conditional chain yields a null task, awaiting it throws,
        /// and that exception is caught, so the method returns null in that case as in every
        /// failure.
        /// </summary>
        public async Task<string> GetCurrentUserIdToken()
        {
            try
            {
                var task = await FirebaseAuth.Instance?.CurrentUser?.GetIdTokenAsync(true);
                return task?.Token;
            }
            catch (FirebaseAuthException fe)
            {

            }
            catch (Exception e)
            {
            }

            return null;
        }

        /// <summary>
        /// Runs the synchronous SignOut on the thread pool and reports true unless that call threw.
        /// </summary>
        public Task<bool> LogOutAsync()
        {
            var tcs = new TaskCompletionSource<bool>();
            Task.Run(() => { FirebaseAuth.Instance.SignOut(); }).ContinueWith(async task =>
            {
                if (!task.IsCanceled && !task.IsFaulted)
                    tcs.TrySetResult(true);
                else
                    tcs.TrySetResult(false);
            });
            return tcs.Task;
        }

        /// <summary>
        /// Works in two stages. The Auth profile gets only the display name and photo, and that
        /// update is not awaited. All other fields go to the database through DBFirebaseManager.
        /// The returned task reflects only the database write.
        /// </summary>
        public Task<bool> UpdateCurrentUserInformationAsync(
            string displayName = "", 
            string photoUrl = "",
            string name = "",
            string fatherlastname = "",
            string motherlastname = "",
            string email = "", 
            string phonenumber = "",
            string gender = "",
            string birthdate = "",
            string mytastes = "",
            string canchangebirthdate = "",
            bool ignoreEmptyAndNulls = false
            )
        {
            var tcs = new TaskCompletionSource<bool>();

            try
            {
                // The profile request is built only when at least one of the two values is
                // non-blank, and each setter runs only for a non-blank value, so blank arguments
                // leave existing profile values untouched. Example: displayName set and photoUrl
                // "" changes only the name.
                if(!string.IsNullOrWhiteSpace(displayName) || !string.IsNullOrWhiteSpace(photoUrl))
                {
                    var profileUpdates = new UserProfileChangeRequest.Builder();
                    if (!string.IsNullOrWhiteSpace(displayName))
                        profileUpdates.SetDisplayName(displayName);
                    if (!string.IsNullOrWhiteSpace(photoUrl))
                        profileUpdates.SetPhotoUri(Android.Net.Uri.Parse(photoUrl));
                    var build = profileUpdates.Build();
                    // The returned Firebase task is not observed, so a failed profile update does
                    // not affect the result the caller receives.
                    FirebaseAuth.Instance?.CurrentUser?.UpdateProfile(build);
                }
            }
            catch (FirebaseAuthException fe)
            {

            }
            catch (Exception e)
            {
            }
            
            try
            {
                var service = DBFirebaseManager.Instance;
                // The record is keyed by the signed-in user's Uid. Every other field is copied
                // from the arguments as given, including empty defaults; ignoreEmptyAndNulls is
                // handed to UpdateUserInfo along with it.
                var caldeNoFbUser = new CaldeNoFirebaseUser
                {
                    Id = FirebaseAuth.Instance?.CurrentUser?.Uid,
                    Email = email,
                    PhoneNumber = phonenumber,
                    Name = name,
                    FatherLastName = fatherlastname,
                    MotherLastName = motherlastname,
                    Gender = gender,
                    BirthDate = birthdate,
                    MyTastes = mytastes,
                    CanChangeBirthDateString = canchangebirthdate
                };
                // The continuation completes the outer task with true when the database update
                // finished neither canceled nor faulted, and with false otherwise.
                service.UpdateUserInfo(caldeNoFbUser, ignoreEmptyAndNulls, null).ContinueWith(async (task) =>
                {
                    if (!task.IsCanceled && !task.IsFaulted)
                        tcs.TrySetResult(true);
                    else
                        tcs.TrySetResult(false);
                });
            }
            catch (FirebaseAuthException fe)
            {
            }
            catch (Exception e)
            {
            }
            return tcs.Task;
        }

        /// <summary>
        /// Snapshot of the Auth user's own fields. Unlike the CurrentUser properties, it does not
        /// fall back to ProviderData, and every field is null when no user is signed in.
        /// </summary>
        public CaldeNoFirebaseUser GetCurrentUser()
        {
            var caldeNoFbUser = new CaldeNoFirebaseUser()
            {
                Id = FirebaseAuth.Instance?.CurrentUser?.Uid,
                DisplayName = FirebaseAuth.Instance?.CurrentUser?.DisplayName,
                Email = FirebaseAuth.Instance?.CurrentUser?.Email,
                PhotoUrl = FirebaseAuth.Instance?.CurrentUser?.PhotoUrl?.ToString(),
                PhoneNumber = FirebaseAuth.Instance?.CurrentUser?.PhoneNumber,
                ProviderId = FirebaseAuth.Instance?.CurrentUser?.ProviderId
            };
            return caldeNoFbUser;
        }

        /// <summary>
        /// param1 and param2 change meaning by method. They are email and password for CreateUser
        /// and Email, email and sign-in link for Link, and the two credential values each
        /// provider's GetCredential takes for Phone and the OAuth providers; Facebook uses only
        /// param1.
        /// </summary>
        public async Task<FirebaseLoginResponse> SignInAsync(
           FirebaseSignInMethod type,
           string param1,
           string param2 = null
           )
        {
            try
            {
                AuthCredential authCredential = null;
                IAuthResult authResult = null;
                // Each branch fills exactly one of authResult or authCredential, and the check
                // after the switch decides which SignIn overload receives it.
                switch (type)
                {
                    case FirebaseSignInMethod.Anonymous:
                        authResult = await FirebaseAuth.Instance.SignInAnonymouslyAsync();
                        break;
                    case FirebaseSignInMethod.CreateUser:
                        authResult = await FirebaseAuth.Instance.CreateUserWithEmailAndPasswordAsync(param1, param2);
                        break;
                    case FirebaseSignInMethod.Email:
                        authResult = await FirebaseAuth.Instance.SignInWithEmailAndPasswordAsync(param1, param2);
                        break;
                    case FirebaseSignInMethod.Link:
                        authCredential = EmailAuthProvider.GetCredentialWithLink(param1, param2);
                        break;
                    case FirebaseSignInMethod.Phone:
                        authCredential = PhoneAuthProvider.GetCredential(param1, param2);
                        break;
                    case FirebaseSignInMethod.Google:
                        authCredential = GoogleAuthProvider.GetCredential(param1, param2);
                        break;
                    case FirebaseSignInMethod.Facebook:
                        authCredential = FacebookAuthProvider.GetCredential(param1);
                        break;
                    case FirebaseSignInMethod.Twitter:
                        authCredential = TwitterAuthProvider.GetCredential(param1, param2);
                        break;
                    case FirebaseSignInMethod.Apple:
                        // The first argument is the OAuth provider id that Firebase uses to pick
                        // the provider; param1 and param2 follow as its credential values.
                        authCredential = OAuthProvider.GetCredential("apple.com", param1, param2);
                        break;
                    case FirebaseSignInMethod.Microsoft:
                        authCredential = OAuthProvider.GetCredential("microsoft.com", param1, param2);
                        break;
                    case FirebaseSignInMethod.LinkedIn:
                        authCredential = OAuthProvider.GetCredential("linkedin.com", param1, param2);
                        break;
                }

                // These three methods already produced an auth result above. Every other method
                // leaves authResult null and goes through the credential overload, which signs in
                // with SignInWithCredentialAsync. Link builds its credential from the email and
                // the sign-in link.
                if (type == FirebaseSignInMethod.CreateUser || type == FirebaseSignInMethod.Email || type == FirebaseSignInMethod.Anonymous)
                    return await SignIn(type, authResult);

                return await SignIn(type, authCredential);
            }
            catch (FirebaseAuthException fe)
            {
                // Firebase errors are turned into user-facing text by their string error code; any
                // other exception becomes "Error: " followed by its message.
                return FirebaseLoginResponse.ErrorResponse(AuthFirebaseManager.GetErrorMessage(fe.ErrorCode));
            }
            catch (Exception exc)
            {
                return FirebaseLoginResponse.ErrorResponse($"Error: {exc.Message}");
            }
        }

        /// <summary>
        /// Credential path: it signs in with the credential and passes the resulting auth result to
        /// the overload below, which builds the response. Sign-in errors are mapped the same way as
        /// in SignInAsync.
        /// </summary>
        private async Task<FirebaseLoginResponse> SignIn(
          FirebaseSignInMethod type,
          AuthCredential authCredential)
        {
            try
            {
                var myType = type;
                var authResult = await FirebaseAuth.Instance.SignInWithCredentialAsync(authCredential);
                return await SignIn(myType, authResult);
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

        /// <summary>
        /// Builds the success response from an auth result. A null result or a result without a
        /// user gives the NoCreatedUser error, and otherwise it fetches a forced-refresh ID token
        /// for the user.
        /// </summary>
        private async Task<FirebaseLoginResponse> SignIn(
        FirebaseSignInMethod type,
        IAuthResult authDataResult)
        {
            try
            {
                if (authDataResult != null && authDataResult.User != null)
                {
                    var tokenResult = await authDataResult.User?.GetIdTokenAsync(true);
                    // The same token string fills both AccessToken and IdToken, and UserType
                    // records the method the caller chose, not anything reported by Firebase.
                    var fbUser = new FirebaseUser
                    {
                        AccessToken = tokenResult.Token,
                        IdToken = tokenResult.Token,
                        Email = authDataResult.User?.Email,
                        Id = authDataResult.User?.Uid,
                        DisplayName = authDataResult.User?.DisplayName,
                        PhoneNumber = authDataResult.User?.PhoneNumber,
                        PhotoUrl = authDataResult.User?.PhotoUrl?.ToString(),
                        ProviderId = authDataResult.User?.ProviderId,
                        UserType = type
                    };
                    return FirebaseLoginResponse.CreateResponse(fbUser);
                }
                else
                    return FirebaseLoginResponse.ErrorResponse(AppResources.NoCreatedUser);
            }
            catch (FirebaseAuthException fel)
            {
                return FirebaseLoginResponse.ErrorResponse(AuthFirebaseManager.GetErrorMessage(fel.ErrorCode));
            }
            catch (Exception exc)
            {
                return FirebaseLoginResponse.ErrorResponse($"Error: {exc.Message}");
            }
        }

        /// <summary>
        /// Synchronous counterpart of LogOutAsync: true when SignOut returned, false when it threw.
        /// </summary>
        public bool LogOut()
        {
            try
            {
                FirebaseAuth.Instance.SignOut();
                return true;
            }
            catch (Exception e)
            {
            }   
            return false;
        }

        /// <summary>
        /// Callback-based reauthentication. The completion is stored first because
        /// AuthenticationListener reports to SignInCompletion, which reads the stored field when
        /// the sign-in finishes.
        /// </summary>
        public void ReauthenticateUser(
            string email, 
            string password, 
            Action<bool, string> completion)
        {
            _reauthenticateCompletion = completion;
            FirebaseAuth.Instance?.SignInWithEmailAndPassword(email, password).AddOnCompleteListener( 
                new AuthenticationListener(SignInCompletion, FirebaseSignInMethod.Email)
            );
        }

        /// <summary>
        /// Two specific numeric error codes are replaced by fixed messages and end the call; any
        /// other response passes its own success flag and error message to the stored callback.
        /// </summary>
        private void SignInCompletion(FirebaseLoginResponse firebaseLoginResponse)
        {
            if(firebaseLoginResponse.ErrorCode == 17009)
            {
                _reauthenticateCompletion?.Invoke(false, "Contraseña actual no válida");
                return;
            }
            else if(firebaseLoginResponse.ErrorCode == 17011)
            {
                _reauthenticateCompletion?.Invoke(false, "Correo no válido");
                return;
            }
            _reauthenticateCompletion?.Invoke(firebaseLoginResponse.SuccessfullLogin, firebaseLoginResponse.ErrorMessage);
        }

        /// <summary>
        /// The listener reports (true, null) on success or false with a message; nothing runs when
        /// no user is signed in.
        /// </summary>
        public void UpdatePassword(string newPassword, Action<bool, string> completion)
        {
            FirebaseAuth.Instance?.CurrentUser?.UpdatePassword(newPassword).AddOnCompleteListener(
                new UpdatePasswordCompleteListener(completion)
            );
        }

        /// <summary>
        /// Task-based reauthentication by signing in again with email and password. Every failure
        /// collapses to (false, "Error"), so the Firebase error detail is not passed on.
        /// </summary>
        public Task<(bool Successfull, string Error)> ReauthenticateUserAsync(string email, string password)
        {
            var tcs = new TaskCompletionSource<(bool Successfull, string Error)>();
            FirebaseAuth.Instance?.SignInWithEmailAndPasswordAsync(email, password).ContinueWith(task =>
            {
                if (task.IsCanceled || task.IsFaulted)
                    tcs.TrySetResult((false, "Error"));
                else
                    tcs.TrySetResult((true, null));
            });
            return tcs.Task;
        }

        /// <summary>
        /// A faulted task reports the AggregateException's message; a canceled task has no
        /// exception and reports "Error".
        /// </summary>
        public Task<(bool Successfull, string Error)> UpdatePasswordAsync(string newPassword)
        {
            var tcs = new TaskCompletionSource<(bool Successfull, string Error)>();
            FirebaseAuth.Instance?.CurrentUser.UpdatePasswordAsync(newPassword).ContinueWith(task =>
            {
                if(task.IsCanceled || task.IsFaulted)
                {
                    if(task.Exception != null)
                        tcs.TrySetResult((false, task.Exception.Message));
                    else
                        tcs.TrySetResult((false, "Error"));
                }   
                else
                    tcs.TrySetResult((true, null));
            });
            return tcs.Task;
        }
    }


    /// <summary>
    /// Sign in listener
    /// </summary>
    public class AuthenticationListener : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
    {
        private Action<FirebaseLoginResponse> _onCompleted;
        private FirebaseSignInMethod _type;

        public AuthenticationListener(Action<FirebaseLoginResponse> OnCompleted, FirebaseSignInMethod type)
        {
            _onCompleted = OnCompleted;
            _type = type;
        }

        /// <summary>
        /// For the Link method, the task is not inspected and a response created from an empty
        /// string is reported. For other methods, the user is read from the Auth singleton when the
        /// task completes, not from the task result, and UserType is always set to Email.
        /// </summary>
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (_type != FirebaseSignInMethod.Link)
            {
                // Failure cases are tried in order: cancellation gives "Canceled", then the task's
                // exception message, then "unknown error" when neither applies.
                if (task.IsSuccessful)
                {
                    var fbUser = Firebase.Auth.FirebaseAuth.Instance.CurrentUser;
                    if (fbUser != null)
                    {
                        _onCompleted?.Invoke(FirebaseLoginResponse.CreateResponse(new FirebaseUser
                        {
                            ProviderId = fbUser.ProviderId,
                            Id = fbUser.Uid,
                            Email = fbUser.Email,
                            DisplayName = fbUser.DisplayName,
                            PhoneNumber = fbUser.PhoneNumber,
                            PhotoUrl = fbUser?.PhotoUrl?.ToString(),
                            UserType = FirebaseSignInMethod.Email
                        }));
                    }
                    else
                        _onCompleted?.Invoke(FirebaseLoginResponse.SuccessResponse());
                }
                else if (task.IsCanceled)
                    _onCompleted?.Invoke(FirebaseLoginResponse.ErrorResponse("Canceled"));
                else if (task.Exception != null)
                    _onCompleted?.Invoke(FirebaseLoginResponse.ErrorResponse(task.Exception.Message));
                else
                    _onCompleted?.Invoke(FirebaseLoginResponse.ErrorResponse("unknown error"));
            }
            else
                _onCompleted?.Invoke(FirebaseLoginResponse.CreateResponse(""));
        }

    }

    /// <summary>
    /// Get Token ID from firebase listener
    /// </summary>
    public class GetIdTokenListener : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
    {
        Firebase.Auth.FirebaseUser _user;
        private Action<FirebaseLoginResponse> _onCompleted;
        private FirebaseSignInMethod _type;

        public GetIdTokenListener(
            Firebase.Auth.FirebaseUser user, 
            Action<FirebaseLoginResponse> OnCompleted,
            FirebaseSignInMethod type)
        {
            _user = user;
            _onCompleted = OnCompleted;
            _type = type;
        }

        /// <summary>
        /// The callback runs only when the task succeeded and its result is a GetTokenResult. The
        /// response pairs the captured user's fields with that token, used for both AccessToken and
        /// IdToken, and UserType is always Email.
        /// </summary>
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            if (task.IsSuccessful)
            {
                var result = task.Result as Firebase.Auth.GetTokenResult;
                if(result != null)
                    _onCompleted?.Invoke(FirebaseLoginResponse.CreateResponse(new FirebaseUser
                    {
                        ProviderId = _user?.ProviderId,
                        Id = _user?.Uid,
                        AccessToken = result?.Token,
                        IdToken = result?.Token,
                        Email = _user?.Email,
                        DisplayName = _user?.DisplayName,
                        PhoneNumber = _user?.PhoneNumber,
                        PhotoUrl = _user?.PhotoUrl?.ToString(),
                        UserType = FirebaseSignInMethod.Email
                    }));
            }
        }
    }

    /// <summary>
    /// Update Password listener
    /// </summary>
    public class UpdatePasswordCompleteListener : Java.Lang.Object, Android.Gms.Tasks.IOnCompleteListener
    {
        private Action<bool, string> _completion;

        public UpdatePasswordCompleteListener(
            Action<bool, string> completion)
        {
            _completion = completion;
        }

        /// <summary>
        /// The first argument is true only on success, with a null message. Failures pass false
        /// together with a message.
        /// </summary>
        public void OnComplete(Android.Gms.Tasks.Task task)
        {
            // Cancellation is tested before the exception, so a canceled task reports the fixed
            // "Canceled" text and not an exception message.
            if (task.IsSuccessful)
            {
                _completion?.Invoke(true, null);
            }
            else if (task.IsCanceled)
                _completion?.Invoke(false, "Canceled");
            else if (task.Exception != null)
                _completion?.Invoke(false, task.Exception.Message);
            else
                _completion?.Invoke(false, "unknown error");
        }
    }
    
}
