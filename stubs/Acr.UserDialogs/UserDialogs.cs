// Stand-in for Acr.UserDialogs: toasts. There is no screen, so each toast's text is kept in
// Toasts, in the order shown, for a host or a test to read.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Toast(string message, TimeSpan? dismissTimer = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogsImplementation();
    }

    public class UserDialogsImplementation : IUserDialogs
    {
        private readonly List<string> _toasts = new List<string>();
        private readonly object _gate = new object();

        // Every toast shown so far, oldest first.
        public IReadOnlyList<string> Toasts
        {
            get
            {
                lock (_gate)
                {
                    return _toasts.ToArray();
                }
            }
        }

        // Disposing the result dismisses the toast early; here it has nothing left to do.
        public IDisposable Toast(string message, TimeSpan? dismissTimer = null)
        {
            lock (_gate)
            {
                _toasts.Add(message);
            }
            return new Dismissal();
        }

        private sealed class Dismissal : IDisposable
        {
            public void Dispose()
            {
            }
        }
    }
}
