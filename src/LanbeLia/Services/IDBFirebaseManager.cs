/*
 * Contract for storing and reading user records; results arrive through optional callbacks, so
 * callers may simply await.
 */
using System;
using System.Threading.Tasks;
using Caldeno.Models;

namespace LanbeLia.Services
{
    public interface IDBFirebaseManager
    {
        Task UpdateUserInfo(CaldeNoFirebaseUser user, bool ignoreEmptyAndNull = false, Action<bool> OnCompleted = null);
        Task GetUserInfo(string userid, Action<CaldeNoFirebaseUser> OnCompleted = null);
    }
}
