/*
 * Keeps the app's persistent state as static properties on a partial class, each bound to one
 * string key. Flags, counters, language, device token and recipe-navigation values go through
 * Xamarin.Essentials Preferences, whose typed Get returns the given default while a key is absent.
 * Tokens, profile fields, verification codes and push payload fields go through SecureStorage:
 * getters block on the returned task and turn a null result into a fallback string, and setters
 * start the write without awaiting it. The properties share no state beyond the two stores.
 * ClearAll in the other part of the class empties both stores, so every getter then reports its
 * default again.
 */
using Xamarin.Essentials;

namespace LanbeLia.Helpers
{
    /// <summary>
    /// This is the Settings static class that can be used in your Core solution or in any
    /// of your client applications. All settings are laid out the same exact way with getters
    /// and setters. 
    /// </summary>
    public static partial class AppMobileSettings
    {
        #region Setting Constants

        /// <summary>
        /// Each constant is the storage key for one property below. Editing a string moves where
        /// that value lives: anything saved under the old key is no longer read, and the getter
        /// falls back to its default.
        /// </summary>
        private const string IsLogin_propertyName = "IsLogin";
        private const string IsGuestUser_propertyName = "IsGuestUser";
        private const string IsAppleLoginIn_propertyName = "IsAppleLoginIn";
        private const string IsFacebookLoginIn_propertyName = "IsFacebookLoginIn";
        private const string IsGoogleLoginIn_propertyName = "IsGoogleLoginIn";
        private const string HasRunBefore_propertyName = "HasRunBefore";
        private const string IsFirstTime_propertyName = "IsFirstTime";
        private const string ReloadToken_propertyName = "ReloadToken";

        private const string AppleUserId_propertyName = "AppleUserId";

        private const string SettingsUse24hrs_propertyName = "SettingsUse24hrs";
        private const string CurrentLenguage_propertyName = "CurrentLenguage";
        /// <summary>
        /// This key backs the ChatsWithUnreadMessageCount property, so the key text and the
        /// property name differ.
        /// </summary>
        private const string ConversationsWithUnreadMessageCount_propertyName = "ConversationsWithUnreadMessageCount";
        private const string DeviceToken_propertyName = "DeviceToken";

        private const string StatusBarHeight_propertyName = "StatusBarHeight";
        private const string HeadingChatDateFormat_propertyName = "HeadingChatDateFormat";

        #region Search On Browse
        private const string IsSearch_propertyName = "IsSearch";
        #endregion

        private const string BadgeNumber_propertyName = "BadgeNumber";
        private const string GettingToken_propertyName = "GettingToken";

        #region Category By Recipe
        /// <summary>
        /// These keys do not match the names of the properties that use them. TapOnHomeBrand backs
        /// OnRecipesByCategory and TapOnHomeBrandId backs OnRecipeCategoryId, so search for the
        /// constant, not the property name, when tracing a value.
        /// </summary>
        private const string TapOnHomeBrand_propertyName = "TapOnHomeBrand";
        private const string TapOnHomeBrandId_propertyName = "TapOnHomeBrandId";
        /// <summary>
        /// Despite the Id in its name, this key backs the OnRecipeSubCategoryUrl property.
        /// </summary>
        private const string OnRecipeSubCategoryId_propertyName = "OnRecipeSubCategoryId";
        #endregion

        #region Quiz Category
        private const string HasAnswerQuiz_propertyName = "HasAnswerQuiz";
        #endregion

        #region Reset Password
        private const string ResetPassword_propertyName = "ResetPassword";
        #endregion

        #region Appearing Login
        private const string AppearingLogin_propertyName = "AppearingLogin";
        #endregion

        #region Icon Notification Badge
        private const string IconNotificationBadge_propertyName = "IconNotificationBadge";
        #endregion

        #region IsPush
        private const string PushRecive_propertyName = "PushRecive";
        private const string PushNotificationNavigatePush_propertyName = "PushNotificationNavigatePush";
        private const string OpenWalkthrough_propertyName = "OpenWalkthrough";
        #endregion

        #region Reload Top Lists Activity
        private const string ReloadTopLists_propertyName = "ReloadTopLists";
        #endregion

        #region Geofence Notification
        private const string GeofenceNotificationMessageId_propertyName = "GeofenceNotificationMessageId";
        #endregion

        #endregion

        #region Secure Setting Constants
        /// <summary>
        /// Keys from here down are read and written only through SecureStorage in this file, not
        /// through Preferences.
        /// </summary>
        private const string IdToken_propertyName = "IdToken";
        /// <summary>
        /// The constant's name differs from its key, which is "FirebaseDisplayName", the same text
        /// as the property that uses it.
        /// </summary>
        private const string Namen_propertyName = "FirebaseDisplayName";
        private const string VirtualCardNumber_propertyName = "VirtualCardNumber";
        private const string TokenExpirationTime_propertyName = "TokenExpirationTime";
        private const string ApiToken_propertyName = "ApiToken";

        private const string UserId_propertyName = "UserId";
        private const string UserName_propertyName = "UserName";
        private const string UserFatherLastName_propertyName = "UserFatherLastName";
        private const string UserMotherLastName_propertyName = "UserMotherLastName";
        private const string UserPhone_propertyName = "UserPhone";
        private const string UserBirthdate_propertyName = "UserBirthdate";
        private const string UserGender_propertyName = "UserGender";
        private const string UserEmail_propertyName = "UserEmail";
        private const string UserPassword_propertyName = "UserPassword";
        private const string UserPictureUrl_propertyName = "UserPictureUrl";
        private const string UserDisplayname_propertyName = "UserDisplayname";
        private const string UserCanChangeBirthDate_propertyName = "UserCanChangeBirthDate";
        private const string UserMyTopList_propertyName = "UserMyTopList";
        private const string UserMyfavs_propertyName = "UserMyfavs";
        private const string UserMyTips_propertyName = "UserMyTips";
        private const string UserCurrentVisits_propertyName = "UserCurrentVisits";
        private const string UserBarCode_propertyName = "UserBarCode";

        #region Phone Verification
        private const string PhoneVerificationId_propertyName = "PhoneVerificationId";
        private const string PhoneVerificationCode_propertyName = "PhoneVerificationCode";
        #endregion

        #region Reset Passord Code
        private const string ResetPassordCode_propertyName = "ResetPassordCode";
        #endregion

        #region Push Notification Data

        private const string PushNotificationID_propertyName = "PushNotificationID";
        private const string PushNotificationCategory_propertyName = "PushNotificationCategory";
        private const string PushNotificationTitle_propertyName = "PushNotificationTitle";
        private const string PushNotificationBody_propertyName = "PushNotificationBody";
        private const string PushNotificationMessage_propertyName = "PushNotificationMessage";
        private const string PushNotificationExtra_propertyName = "PushNotificationExtra";
        private const string PushNotificationItemId_propertyName = "PushNotificationItemId";
        private const string PushNotificationIconNumber_propertyName = "PushNotificationIconNumber";
        #endregion

        #endregion

        #region Properties

        #region Check user Status
        /// <summary>
        /// Reads false until some code sets it, because Preferences.Get returns the supplied
        /// default for a missing key. Being persisted, the value outlives an app restart until it
        /// is overwritten or ClearAll runs.
        /// </summary>
        public static bool IsLogin
        {
            get
            {
                return Preferences.Get(IsLogin_propertyName, false);
            }
            set
            {
                Preferences.Set(IsLogin_propertyName, value);
            }
        }

        public static bool IsGuestUser
        {
            get
            {
                return Preferences.Get(IsGuestUser_propertyName, false);
            }
            set
            {
                Preferences.Set(IsGuestUser_propertyName, value);
            }
        }

        /// <summary>
        /// The Apple, Facebook and Google flags use three independent keys. Setting one never
        /// changes the others, so nothing here stops more than one from reading true at once.
        /// </summary>
        public static bool IsAppleLoginIn
        {
            get
            {
                return Preferences.Get(IsAppleLoginIn_propertyName, false);
            }
            set
            {
                Preferences.Set(IsAppleLoginIn_propertyName, value);
            }
        }

        public static bool IsFacebookLoginIn
        {
            get
            {
                return Preferences.Get(IsFacebookLoginIn_propertyName, false);
            }
            set
            {
                Preferences.Set(IsFacebookLoginIn_propertyName, value);
            }
        }

        public static bool IsGoogleLoginIn
        {
            get
            {
                return Preferences.Get(IsGoogleLoginIn_propertyName, false);
            }
            set
            {
                Preferences.Set(IsGoogleLoginIn_propertyName, value);
            }
        }

        /// <summary>
        /// On a fresh install both HasRunBefore and IsFirstTime read false. IsFirstTime does not
        /// start out true; it only becomes true once something stores true under its key.
        /// </summary>
        public static bool HasRunBefore
        {
            get
            {
                return Preferences.Get(HasRunBefore_propertyName, false);
            }
            set
            {
                Preferences.Set(HasRunBefore_propertyName, value);
            }
        }

        public static bool IsFirstTime
        {
            get
            {
                return Preferences.Get(IsFirstTime_propertyName, false);
            }
            set
            {
                Preferences.Set(IsFirstTime_propertyName, value);
            }
        }

        /// <summary>
        /// A persisted boolean flag with default false. Once set, it stays set across launches
        /// until code writes false or the stores are cleared.
        /// </summary>
        public static bool ReloadToken
        {
            get
            {
                return Preferences.Get(ReloadToken_propertyName, false);
            }
            set
            {
                Preferences.Set(ReloadToken_propertyName, value);
            }
        }

        #endregion

        #region Apple Login
        /// <summary>
        /// Unlike the other identity values further down, this Apple user id is kept in Preferences
        /// rather than SecureStorage. A missing key reads as string.Empty.
        /// </summary>
        public static string AppleUserId
        {
            get
            {
                return Preferences.Get(AppleUserId_propertyName, string.Empty);
            }
            set
            {
                Preferences.Set(AppleUserId_propertyName, value);
            }
        }
        #endregion

        #region Use 24hrs
        /// <summary>
        /// Defaults to false, so the 24-hour setting is off until something stores true.
        /// </summary>
        public static bool SettingsUse24hrs
        {
            get
            {
                return Preferences.Get(SettingsUse24hrs_propertyName, false);
            }
            set
            {
                Preferences.Set(SettingsUse24hrs_propertyName, value);
            }
        }
        #endregion

        #region Lenguage
        /// <summary>
        /// Returns an empty string when no language has been stored, so callers must treat "" as
        /// "not chosen yet" rather than as a culture name.
        /// </summary>
        public static string CurrentLenguage
        {
            get
            {
                return Preferences.Get(CurrentLenguage_propertyName, "");
            }
            set
            {
                Preferences.Set(CurrentLenguage_propertyName, value);
            }
        }
        #endregion

        #region Chats Unread Messages

        /// <summary>
        /// The count is stored and returned as a string with default "0", so callers parse it
        /// themselves. A non-numeric value written here is returned unchanged.
        /// </summary>
        public static string ChatsWithUnreadMessageCount
        {
            get
            {
                return Preferences.Get(ConversationsWithUnreadMessageCount_propertyName, "0");
            }
            set
            {
                Preferences.Set(ConversationsWithUnreadMessageCount_propertyName, value);
            }
        }
        #endregion

        #region Device Token
        /// <summary>
        /// The device token lives in Preferences, not SecureStorage. It reads as an empty string
        /// until set.
        /// </summary>
        public static string DeviceToken
        {
            get
            {
                return Preferences.Get(DeviceToken_propertyName, "");
            }
            set
            {
                Preferences.Set(DeviceToken_propertyName, value);
            }
        }
        #endregion

        #region StatusBarHeight
        /// <summary>
        /// The height is kept as a string with default "20". Callers convert it before use, and an
        /// unparsable stored value comes back exactly as written.
        /// </summary>
        public static string StatusBarHeight
        {
            get
            {
                return Preferences.Get(StatusBarHeight_propertyName, "20");
            }
            set
            {
                Preferences.Set(StatusBarHeight_propertyName, value);
            }
        }
        #endregion

        #region HeadingChatDateFormat
        /// <summary>
        /// The default is a .NET custom date format string, returned whenever no other format has
        /// been stored.
        /// </summary>
        public static string HeadingChatDateFormat
        {
            get
            {
                return Preferences.Get(HeadingChatDateFormat_propertyName, "MMMMM d, yyyy");
            }
            set
            {
                Preferences.Set(HeadingChatDateFormat_propertyName, value);
            }
        }
        #endregion

        #region Search On Browse

        public static bool IsSearch
        {
            get
            {
                return Preferences.Get(IsSearch_propertyName, false);
            }
            set
            {
                Preferences.Set(IsSearch_propertyName, value);
            }
        }

        #endregion

        #region Badge Number

        /// <summary>
        /// BadgeNumber and IconNotificationBadge below use separate keys, both ints defaulting to
        /// 0. Updating one never updates the other.
        /// </summary>
        public static int BadgeNumber
        {
            get
            {
                return Preferences.Get(BadgeNumber_propertyName, 0);
            }
            set
            {
                Preferences.Set(BadgeNumber_propertyName, value);
            }
        }

        #endregion

        #region Getting Token

        /// <summary>
        /// A persisted boolean with default false. Because it lives in Preferences, a true written
        /// before the app stops is still read as true on the next launch.
        /// </summary>
        public static bool GettingToken
        {
            get
            {
                return Preferences.Get(GettingToken_propertyName, false);
            }
            set
            {
                Preferences.Set(GettingToken_propertyName, value);
            }
        }

        #endregion

        #region Category By Recipe
        /// <summary>
        /// Stored under the TapOnHomeBrand key. It reads false until set.
        /// </summary>
        public static bool OnRecipesByCategory
        {
            get
            {
                return Preferences.Get(TapOnHomeBrand_propertyName, false);
            }
            set
            {
                Preferences.Set(TapOnHomeBrand_propertyName, value);
            }
        }

        /// <summary>
        /// Stored under the TapOnHomeBrandId key as a string. An empty result means no id has been
        /// stored.
        /// </summary>
        public static string OnRecipeCategoryId
        {
            get
            {
                return Preferences.Get(TapOnHomeBrandId_propertyName, "");
            }
            set
            {
                Preferences.Set(TapOnHomeBrandId_propertyName, value);
            }
        }

        /// <summary>
        /// Stored under the OnRecipeSubCategoryId key. The value is an arbitrary string, empty by
        /// default.
        /// </summary>
        public static string OnRecipeSubCategoryUrl
        {
            get
            {
                return Preferences.Get(OnRecipeSubCategoryId_propertyName, "");
            }
            set
            {
                Preferences.Set(OnRecipeSubCategoryId_propertyName, value);
            }
        }
        #endregion

        #region Has Answer Quiz
        public static bool HasAnswerQuiz
        {
            get
            {
                return Preferences.Get(HasAnswerQuiz_propertyName, false);
            }
            set
            {
                Preferences.Set(HasAnswerQuiz_propertyName, value);
            }
        }
        #endregion

        #region Reset Password
        /// <summary>
        /// A persisted boolean defaulting to false. It keeps whatever value was last written until
        /// ClearAll or an explicit write resets it.
        /// </summary>
        public static bool ResetPassword
        {
            get
            {
                return Preferences.Get(ResetPassword_propertyName, false);
            }
            set
            {
                Preferences.Set(ResetPassword_propertyName, value);
            }
        }
        #endregion

        #region Appearing Login
        public static bool AppearingLogin
        {
            get
            {
                return Preferences.Get(AppearingLogin_propertyName, false);
            }
            set
            {
                Preferences.Set(AppearingLogin_propertyName, value);
            }
        }
        #endregion

        #region Icon Notification Badge
        /// <summary>
        /// An int defaulting to 0 under its own key, independent of BadgeNumber.
        /// </summary>
        public static int IconNotificationBadge
        {
            get
            {
                return Preferences.Get(IconNotificationBadge_propertyName, 0);
            }
            set
            {
                Preferences.Set(IconNotificationBadge_propertyName, value);
            }
        }
        #endregion

        #region IsPush
        /// <summary>
        /// PushRecive and PushNotificationNavigatePush are separate flags, both defaulting to
        /// false. Writing one leaves the other as it was.
        /// </summary>
        public static bool PushRecive
        {
            get
            {
                return Preferences.Get(PushRecive_propertyName, false);
            }
            set
            {
                Preferences.Set(PushRecive_propertyName, value);
            }
        }

        public static bool PushNotificationNavigatePush
        {
            get
            {
                return Preferences.Get(PushNotificationNavigatePush_propertyName, false);
            }
            set
            {
                Preferences.Set(PushNotificationNavigatePush_propertyName, value);
            }
        }

        /// <summary>
        /// The only boolean here whose default is true. A fresh install, or any run after ClearAll,
        /// reads true until false is stored.
        /// </summary>
        public static bool OpenWalkthrough
        {
            get
            {
                return Preferences.Get(OpenWalkthrough_propertyName, true);
            }
            set
            {
                Preferences.Set(OpenWalkthrough_propertyName, value);
            }
        }
        #endregion

        #region Reload Top Lists Activity
        public static bool ReloadTopLists
        {
            get
            {
                return Preferences.Get(ReloadTopLists_propertyName, false);
            }
            set
            {
                Preferences.Set(ReloadTopLists_propertyName, value);
            }
        }
        #endregion

        #region Geofence Notification
        /// <summary>
        /// Defaults to 1 rather than 0, so the first read on a fresh install returns 1.
        /// </summary>
        public static int GeofenceNotificationMessageId
        {
            get
            {
                return Preferences.Get(GeofenceNotificationMessageId_propertyName, 1);
            }
            set
            {
                Preferences.Set(GeofenceNotificationMessageId_propertyName, value);
            }
        }
        #endregion

        #region API Login

        /// <summary>
        /// All SecureStorage properties from here on follow the same pattern. The getter waits on
        /// GetAsync and maps a missing key to a fallback string. The setter replaces null with that
        /// fallback before calling SetAsync.
        /// </summary>
        public static string IdTokenFirebase
        {
            get
            {
                // GetAsync returns a task, and reading its Result blocks the calling thread until
                // the platform store answers.
                var result = SecureStorage.GetAsync(IdToken_propertyName);
                // A missing key gives null, which becomes "". So a stored empty string and an
                // absent key cannot be told apart.
                return result.Result ?? "";
            }
            set
            {
                // Null is converted to "" so SetAsync never receives null. The returned task is
                // not awaited, so the setter can return before the write has completed.
                SecureStorage.SetAsync(IdToken_propertyName, value ?? "");
            }
        }

        public static string FirebaseDisplayName
        {
            get
            {
                var result = SecureStorage.GetAsync(Namen_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(Namen_propertyName, value ?? "");
            }
        }

        /// <summary>
        /// Holds the card number as a plain string. No format or length is checked here.
        /// </summary>
        public static string VirtualCardNumber
        {
            get
            {
                var result = SecureStorage.GetAsync(VirtualCardNumber_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(VirtualCardNumber_propertyName, value ?? "");
            }
        }

        /// <summary>
        /// The expiration time is stored as an opaque string. Nothing in this class parses or
        /// compares it, so any format conversion happens in callers.
        /// </summary>
        public static string TokenExpirationTime
        {
            get
            {
                var result = SecureStorage.GetAsync(TokenExpirationTime_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(TokenExpirationTime_propertyName, value ?? "");
            }
        }

        /// <summary>
        /// Reads as "" when no token is stored. Callers checking for a token should test for empty,
        /// not null.
        /// </summary>
        public static string ApiToken
        {
            get
            {
                var result = SecureStorage.GetAsync(ApiToken_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(ApiToken_propertyName, value ?? "");
            }
        }

        /// <summary>
        /// An empty string means no user id is stored, for example after ClearAll or
        /// ClearAllSecure.
        /// </summary>
        public static string UserId
        {
            get
            {
                var result = SecureStorage.GetAsync(UserId_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserId_propertyName, value ?? "");
            }
        }

        public static string UserName
        {
            get
            {
                var result = SecureStorage.GetAsync(UserName_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserName_propertyName, value ?? "");
            }
        }

        /// <summary>
        /// The father and mother last-name fields are separate secure keys. Each reads "" until
        /// written.
        /// </summary>
        public static string UserFatherLastName
        {
            get
            {
                var result = SecureStorage.GetAsync(UserFatherLastName_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserFatherLastName_propertyName, value ?? "");
            }
        }

        public static string UserMotherLastName
        {
            get
            {
                var result = SecureStorage.GetAsync(UserMotherLastName_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserMotherLastName_propertyName, value ?? "");
            }
        }

        public static string UserPhone
        {
            get
            {
                var result = SecureStorage.GetAsync(UserPhone_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserPhone_propertyName, value ?? "");
            }
        }

        /// <summary>
        /// The birthdate is kept as a string in whatever form the caller wrote; nothing here parses
        /// or validates it.
        /// </summary>
        public static string UserBirthdate
        {
            get
            {
                var result = SecureStorage.GetAsync(UserBirthdate_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserBirthdate_propertyName, value ?? "");
            }
        }

        public static string UserGender
        {
            get
            {
                var result = SecureStorage.GetAsync(UserGender_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserGender_propertyName, value ?? "");
            }
        }

        public static string UserEmail
        {
            get
            {
                var result = SecureStorage.GetAsync(UserEmail_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserEmail_propertyName, value ?? "");
            }
        }

        /// <summary>
        /// Stored in SecureStorage under its own key as the exact string given. Writing null stores
        /// "".
        /// </summary>
        public static string UserPassword
        {
            get
            {
                var result = SecureStorage.GetAsync(UserPassword_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserPassword_propertyName, value ?? "");
            }
        }

        public static string UserPictureUrl
        {
            get
            {
                var result = SecureStorage.GetAsync(UserPictureUrl_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserPictureUrl_propertyName, value ?? "");
            }
        }

        public static string UserDisplayname
        {
            get
            {
                var result = SecureStorage.GetAsync(UserDisplayname_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserDisplayname_propertyName, value ?? "");
            }
        }

        /// <summary>
        /// Kept as a string, not a bool. It stores whatever text is written, unlike the bool
        /// SetSecureProperty overload in the other part, which writes "1" or "0".
        /// </summary>
        public static string UserCanChangeBirthDate
        {
            get
            {
                var result = SecureStorage.GetAsync(UserCanChangeBirthDate_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserCanChangeBirthDate_propertyName, value ?? "");
            }
        }

        /// <summary>
        /// Unlike most secure strings, this one and the two after it fall back to "0". For example,
        /// setting null stores "0", and reading an absent key also returns "0".
        /// </summary>
        public static string UserMyTopList
        {
            get
            {
                var result = SecureStorage.GetAsync(UserMyTopList_propertyName);
                return result.Result ?? "0";
            }
            set
            {
                SecureStorage.SetAsync(UserMyTopList_propertyName, value ?? "0");
            }
        }

        /// <summary>
        /// Same "0" fallback on both read and write as UserMyTopList, under its own key.
        /// </summary>
        public static string UserMyfavs
        {
            get
            {
                var result = SecureStorage.GetAsync(UserMyfavs_propertyName);
                return result.Result ?? "0";
            }
            set
            {
                SecureStorage.SetAsync(UserMyfavs_propertyName, value ?? "0");
            }
        }

        /// <summary>
        /// Same "0" fallback on both read and write, under the UserMyTips key.
        /// </summary>
        public static string UserMyTips
        {
            get
            {
                var result = SecureStorage.GetAsync(UserMyTips_propertyName);
                return result.Result ?? "0";
            }
            set
            {
                SecureStorage.SetAsync(UserMyTips_propertyName, value ?? "0");
            }
        }

        /// <summary>
        /// Falls back to "" rather than "0", unlike the three counters just above it.
        /// </summary>
        public static string UserCurrentVisits
        {
            get
            {
                var result = SecureStorage.GetAsync(UserCurrentVisits_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserCurrentVisits_propertyName, value ?? "");
            }
        }

        public static string UserBarCode
        {
            get
            {
                var result = SecureStorage.GetAsync(UserBarCode_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(UserBarCode_propertyName, value ?? "");
            }
        }
        #endregion

        #region Phone Verification
        /// <summary>
        /// The verification id and code are separate secure keys. Each reads "" until written and
        /// is removed only by ClearAll or ClearAllSecure.
        /// </summary>
        public static string PhoneVerificationId
        {
            get
            {
                var result = SecureStorage.GetAsync(PhoneVerificationId_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(PhoneVerificationId_propertyName, value ?? "");
            }
        }

        public static string PhoneVerificationCode
        {
            get
            {
                var result = SecureStorage.GetAsync(PhoneVerificationCode_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(PhoneVerificationCode_propertyName, value ?? "");
            }
        }
        #endregion

        #region Reset Passord Code
        /// <summary>
        /// Stores the reset code as entered. Null becomes "" on write, and an absent key also reads
        /// "".
        /// </summary>
        public static string ResetPassordCode
        {
            get
            {
                var result = SecureStorage.GetAsync(ResetPassordCode_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(ResetPassordCode_propertyName, value ?? "");
            }
        }
        #endregion

        #region Push Notification Data

        /// <summary>
        /// The eight push notification fields are independent keys written one at a time. If a
        /// caller updates only some of them, later reads combine values from different
        /// notifications.
        /// </summary>
        public static string PushNotificationID
        {
            get
            {
                var result = SecureStorage.GetAsync(PushNotificationID_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(PushNotificationID_propertyName, value ?? "");
            }
        }

        public static string PushNotificationCategory
        {
            get
            {
                var result = SecureStorage.GetAsync(PushNotificationCategory_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(PushNotificationCategory_propertyName, value ?? "");
            }
        }

        public static string PushNotificationTitle
        {
            get
            {
                var result = SecureStorage.GetAsync(PushNotificationTitle_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(PushNotificationTitle_propertyName, value ?? "");
            }
        }

        public static string PushNotificationBody
        {
            get
            {
                var result = SecureStorage.GetAsync(PushNotificationBody_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(PushNotificationBody_propertyName, value ?? "");
            }
        }

        /// <summary>
        /// Each push field, including this one, reads "" when absent, so an empty message and a
        /// missing message look identical.
        /// </summary>
        public static string PushNotificationMessage
        {
            get
            {
                var result = SecureStorage.GetAsync(PushNotificationMessage_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(PushNotificationMessage_propertyName, value ?? "");
            }
        }

        public static string PushNotificationExtra
        {
            get
            {
                var result = SecureStorage.GetAsync(PushNotificationExtra_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(PushNotificationExtra_propertyName, value ?? "");
            }
        }

        public static string PushNotificationItemId
        {
            get
            {
                var result = SecureStorage.GetAsync(PushNotificationItemId_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(PushNotificationItemId_propertyName, value ?? "");
            }
        }

        /// <summary>
        /// The icon number is stored as a string with default "", not "0". Callers parsing it to a
        /// number must handle the empty case.
        /// </summary>
        public static string PushNotificationIconNumber
        {
            get
            {
                var result = SecureStorage.GetAsync(PushNotificationIconNumber_propertyName);
                return result.Result ?? "";
            }
            set
            {
                SecureStorage.SetAsync(PushNotificationIconNumber_propertyName, value ?? "");
            }
        }
        #endregion
        #endregion
    }
}
