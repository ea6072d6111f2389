// Stands in for Firebase Remote Config as the Android part implements IRemoteConfigManager over it
// (Droid RemoteConfigManagerImpl): the app's defaults, and values a host or test publishes with SetValue,
// which take effect at the next FetchAndActivateAsync.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LanbeLia.Services;
using Newtonsoft.Json;

namespace Caldeno.Services.Stub
{
    public class RemoteConfigManagerStandIn : IRemoteConfigManager
    {
        readonly object gate = new object();
        readonly Dictionary<string, string> active = new Dictionary<string, string>
        {
            ["enable_geofence_pesto"] = "false",
            ["play_videos_from"] = "\"server_local\""
        };
        readonly Dictionary<string, string> published = new Dictionary<string, string>();

        /// <summary>
        /// Publishes a value, as on the console; the app gets it at its next fetch.
        /// </summary>
        public void SetValue(string key, string value)
        {
            lock (gate)
            {
                published[key] = value;
            }
        }

        /// <summary>
        /// True when the fetch brought a value that differs from the active one.
        /// </summary>
        public async Task<bool> FetchAndActivateAsync()
        {
            var changed = false;
            lock (gate)
            {
                foreach (var pair in published)
                {
                    changed |= !active.TryGetValue(pair.Key, out var value) || value != pair.Value;
                    active[pair.Key] = pair.Value;
                }
                published.Clear();
            }
            return changed;
        }

        /// <summary>
        /// Every value is read as JSON; an unknown key reads as "" and an unparsable value gives
        /// default(TInput).
        /// </summary>
        public async Task<TInput> GetAsync<TInput>(string key)
        {
            try
            {
                string value;
                lock (gate)
                {
                    value = active.TryGetValue(key, out var v) ? v : "";
                }
                return JsonConvert.DeserializeObject<TInput>(value);
            }
            catch (Exception)
            {
                return default(TInput);
            }
        }
    }
}
