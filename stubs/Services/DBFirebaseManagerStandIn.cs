// Stands in for the Firebase realtime database as the Android part implements IDBFirebaseManager over
// it (Droid DBFirebaseManagerImpl): the node usersInfo/{user id} of each user, kept in memory for the
// process. An update merges its keys into the node as UpdateChildren does, with blank values left out
// when ignoreEmptyAndNull is set (Droid CaldeNoFirebaseUserAndroid.ToDictionary).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Caldeno.Models;
using LanbeLia.Services;
using static Caldeno.Models.CaldeNoFirebaseUser;

namespace Caldeno.Services.Stub
{
    public class DBFirebaseManagerStandIn : IDBFirebaseManager
    {
        readonly object gate = new object();
        readonly Dictionary<string, Dictionary<string, string>> usersInfo = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// A copy of the user's node, or null when there is none.
        /// </summary>
        public IReadOnlyDictionary<string, string> UserInfo(string userId)
        {
            lock (gate)
            {
                return userId != null && usersInfo.TryGetValue(userId, out var node) ? new Dictionary<string, string>(node) : null;
            }
        }

        public Task UpdateUserInfo(CaldeNoFirebaseUser user, bool ignoreEmptyAndNull = false, Action<bool> OnCompleted = null)
        {
            if (user == null)
            {
                OnCompleted?.Invoke(false);
                return Task.CompletedTask;
            }
            var values = new Dictionary<string, string>
            {
                [DBTable.Email] = user.Email,
                [DBTable.PhoneNumber] = user.PhoneNumber,
                [DBTable.Name] = user.Name,
                [DBTable.FatherLastName] = user.FatherLastName,
                [DBTable.MotherLastName] = user.MotherLastName,
                [DBTable.Gender] = user.Gender,
                [DBTable.BirthDate] = user.BirthDate,
                [DBTable.MyTastes] = user.MyTastes,
                [DBTable.CanChangeBirthDate] = user.CanChangeBirthDateString
            };
            lock (gate)
            {
                var id = user.Id ?? "";
                if (!usersInfo.TryGetValue(id, out var node))
                {
                    usersInfo[id] = node = new Dictionary<string, string>();
                }
                foreach (var pair in values)
                {
                    if (!ignoreEmptyAndNull || !string.IsNullOrWhiteSpace(pair.Value))
                    {
                        node[pair.Key] = pair.Value ?? "";
                    }
                }
            }
            OnCompleted?.Invoke(true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Returns at once; the record (null for a blank id or a missing node) arrives later on the
        /// caller's thread, as the database's listener answers on the main thread.
        /// </summary>
        public Task GetUserInfo(string userid, Action<CaldeNoFirebaseUser> OnCompleted = null)
        {
            if (string.IsNullOrWhiteSpace(userid))
            {
                OnCompleted?.Invoke(null);
                return Task.CompletedTask;
            }
            var context = SynchronizationContext.Current;
            if (context != null)
            {
                context.Post(_ => OnCompleted?.Invoke(Read(userid)), null);
            }
            else
            {
                OnCompleted?.Invoke(Read(userid));
            }
            return Task.CompletedTask;
        }

        CaldeNoFirebaseUser Read(string userid)
        {
            var node = UserInfo(userid);
            if (node == null)
            {
                return null;
            }
            string Value(string key) => node.TryGetValue(key, out var value) ? value : string.Empty;
            return new CaldeNoFirebaseUser
            {
                Id = userid,
                Email = Value(DBTable.Email),
                Name = Value(DBTable.Name),
                FatherLastName = Value(DBTable.FatherLastName),
                MotherLastName = Value(DBTable.MotherLastName),
                PhoneNumber = Value(DBTable.PhoneNumber),
                Gender = Value(DBTable.Gender),
                BirthDate = Value(DBTable.BirthDate),
                MyTastes = Value(DBTable.MyTastes),
                CanChangeBirthDateString = Value(DBTable.CanChangeBirthDate)
            };
        }
    }
}
