// Replacement for Xamarin.Essentials: the served Xamarin.Essentials 1.8.1 netstandard build
// throws NotImplementedInReferenceAssemblyException for every device call the app makes, so this
// assembly of the same name stands in for it. This file: Preferences and SecureStorage, both kept
// in memory for the life of the process.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

        public static string Get(string key, string defaultValue)
        {
            return Read(key, defaultValue);
        }

        public static bool Get(string key, bool defaultValue)
        {
            return Read(key, defaultValue);
        }

        public static int Get(string key, int defaultValue)
        {
            return Read(key, defaultValue);
        }

        // Setting null removes the key, so a later Get gives the default.
        public static void Set(string key, string value)
        {
            if (value == null)
            {
                Remove(key);
            }
            else
            {
                _values[CheckKey(key)] = value;
            }
        }

        public static void Set(string key, bool value)
        {
            _values[CheckKey(key)] = value;
        }

        public static void Set(string key, int value)
        {
            _values[CheckKey(key)] = value;
        }

        public static void Remove(string key)
        {
            _values.TryRemove(CheckKey(key), out _);
        }

        public static void Clear()
        {
            _values.Clear();
        }

        // A missing key, or one stored with another type, gives the default.
        private static T Read<T>(string key, T defaultValue)
        {
            return _values.TryGetValue(CheckKey(key), out var value) && value is T typed ? typed : defaultValue;
        }

        private static string CheckKey(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            return key;
        }
    }

    public static class SecureStorage
    {
        private static readonly ConcurrentDictionary<string, string> _values = new ConcurrentDictionary<string, string>();

        // Null when the key is absent. The task is already complete, so .Result does not block.
        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            return Task.FromResult(_values.TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            _values[key] = value;
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            return key != null && _values.TryRemove(key, out _);
        }

        public static void RemoveAll()
        {
            _values.Clear();
        }
    }
}
