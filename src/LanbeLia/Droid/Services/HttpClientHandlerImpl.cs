/*
 * Gives out HttpClient instances backed by AndroidClientHandler, which uses the Android native
 * network stack; each call creates a new client.
 */
using System.Net.Http;
using LanbeLia.Services;
using Xamarin.Android.Net;

namespace LanbeLia.Droid.Services
{
    public class HttpClientHandlerImpl : IHttpClientHandler
    {
        public HttpClientHandlerImpl()
        {
        }

        public HttpClient GetNative_HttpClient() => new HttpClient(new Xamarin.Android.Net.AndroidClientHandler());
    }
}
