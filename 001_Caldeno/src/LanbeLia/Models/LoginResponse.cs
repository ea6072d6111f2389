using Newtonsoft.Json;

namespace LanbeLia.Models
{
    /// <summary>
    /// No members; the provider responses derive from generic LoginResponse&lt;T&gt; instead.
    /// </summary>
    public class LoginResponse
    {
        public LoginResponse()
        {
        }
    }
}
