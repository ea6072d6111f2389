/*
 * Remote config contract: activation returns a flag; values are fetched as caller-chosen types.
 */
using System.Threading.Tasks;

namespace LanbeLia.Services
{
    public interface IRemoteConfigManager
    {
        Task<bool> FetchAndActivateAsync();
        Task<TInput> GetAsync<TInput>(string key);
    }
}
