/*
 * Single-method contract returning a platform-supplied HttpClient instance.
 */
using System.Net.Http;

namespace LanbeLia.Services
{
    public interface IHttpClientHandler
    {
        HttpClient GetNative_HttpClient();
    }
}
