/*
 * Reads and writes a user's record under the usersInfo/{id} path of the Firebase Realtime
 * Database, reporting outcomes through optional callbacks instead of return values. UpdateUserInfo
 * awaits the write and then calls back with true or false. GetUserInfo only registers a one-shot
 * GetUserDataEventListener, which later calls back with the converted user or null. An exception
 * raised inside either method's try block ends in the failure callback.
 */
namespace LanbeLia.Droid.Services
{
    using Android.Runtime;
    using Firebase.Database;
    using Caldeno.Droid.Services;
    using Caldeno.Models;
    using LanbeLia.Services;
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    public class DBFirebaseManagerImpl : IDBFirebaseManager
    {
        public DBFirebaseManagerImpl()
        {
        }

        /// <summary>
        /// Calls OnCompleted(true) only after UpdateChildrenAsync finishes. A null user or a thrown
        /// exception gives OnCompleted(false). ignoreEmptyAndNull is passed on to
        /// CaldeNoFirebaseUserAndroid.ToDictionary, which builds the children to write.
        /// </summary>
        public async Task UpdateUserInfo(CaldeNoFirebaseUser user, bool ignoreEmptyAndNull = false, Action<bool> OnCompleted = null)
        {
            try
            {
                if (user != null)
                {
                    using (DatabaseReference mRootFirebaseDatabase = FirebaseDatabase.Instance?.Reference)
                    {
                        // UpdateChildrenAsync writes only the keys in the dictionary and leaves
                        // the user node's other children as they are.
                        await mRootFirebaseDatabase
                            .Child("usersInfo/" + user.Id)
                            .UpdateChildrenAsync(CaldeNoFirebaseUserAndroid.ToDictionary(user, ignoreEmptyAndNull));
                        OnCompleted?.Invoke(true);
                        return;
                    }
                }
            }
            catch (Exception e)
            {

            }

            OnCompleted?.Invoke(false);
            return;
        }

        /// <summary>
        /// Returns as soon as the listener is registered, before any data arrives, so the returned
        /// Task says nothing about the read; the result comes only through OnCompleted. A null,
        /// empty or whitespace userid calls back with null at once.
        /// </summary>
        public async Task GetUserInfo(string userid, Action<CaldeNoFirebaseUser> OnCompleted = null)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(userid))
                {
                    using (DatabaseReference mRootFirebaseDatabase = FirebaseDatabase.Instance?.Reference)
                    {
                        mRootFirebaseDatabase
                            .Child("usersInfo/" + userid)
                            .AddListenerForSingleValueEvent(new GetUserDataEventListener(userid) { _onCompleted = OnCompleted });
                        return;
                    }
                }
            }
            catch (Exception e)
            {

            }

            OnCompleted?.Invoke(null);
            return;
        }

        /// <summary>
        /// Android-side listener bridging one database read back to the callback of the call that
        /// created it.
        /// </summary>
        internal class GetUserDataEventListener : Java.Lang.Object, IValueEventListener
        {
            private string _userid = "";

            internal Action<CaldeNoFirebaseUser> _onCompleted = null;

            /// <summary>
            /// Constructor the Xamarin.Android runtime uses to wrap an existing Java instance.
            /// </summary>
            public GetUserDataEventListener(IntPtr rt, JniHandleOwnership ls) : base(rt, ls) { }

            public GetUserDataEventListener(string userid)
            {
                _userid = userid;
            }

            /// <summary>
            /// A cancelled read, such as one denied by database rules, reports null, the same as a
            /// missing record.
            /// </summary>
            public void OnCancelled(DatabaseError error)
            {
                _onCompleted?.Invoke(null);
            }

            public void OnDataChange(DataSnapshot snapshot)
            {
                // The callback gets null when the snapshot is null, holds no value at that path,
                // or GetUserFromDataSnapshot throws. Only a successful conversion returns early.
                if (snapshot != null)
                {
                    if (snapshot.Exists())
                    {
                        string key = snapshot.Key;
                        try
                        {
                            _onCompleted?.Invoke(CaldeNoFirebaseUserAndroid.GetUserFromDataSnapshot(snapshot));
                            return;
                        }
                        catch (Exception e)
                        {

                        }
                    }
                }

                _onCompleted?.Invoke(null);
                return;
            }
        }
    }
}
