/*
 * Wraps Firebase Remote Config. The constructor registers defaults, FetchAndActivateAsync pulls
 * and activates server values, and GetAsync reads a key's string value and JSON-deserializes it
 * into the requested type. Failures give false or default(TInput) instead of throwing.
 */
namespace LanbeLia.Droid.Services
{
    using Firebase.RemoteConfig;
    using LanbeLia.Services;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class RemoteConfigManagerImpl : IRemoteConfigManager
    {
        public RemoteConfigManagerImpl()
        {
            var defaults = new Dictionary<string, Java.Lang.Object>();
            defaults.Add("enable_geofence_pesto", new Java.Lang.Boolean(false));
            // Stored with inner quotes so the value is valid JSON; GetAsync<string> then yields
            // server_local. The boolean default reads back as "false", which deserializes to
            // false.
            defaults.Add("play_videos_from", new Java.Lang.String("\"server_local\""));

            FirebaseRemoteConfig.Instance.SetDefaults(defaults);
        }

        public async Task<bool> FetchAndActivateAsync()
        {
            try
            {
                await FirebaseRemoteConfig.Instance.FetchAsync();
                // Returns ActivateFetched's result. Any exception, including a failed fetch, gives
                // false.
                bool result = FirebaseRemoteConfig.Instance.ActivateFetched();
                return result;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public async Task<TInput> GetAsync<TInput>(string key)
        {
            try
            {
                // Text that cannot be deserialized into TInput gives default(TInput), for example
                // null or false.
                return await Task.FromResult<TInput>(JsonConvert.DeserializeObject<TInput>(FirebaseRemoteConfig.Instance.GetString(key)));
            }
            catch (Exception)
            {
                return default(TInput);
            }
        }
    }
}
