/*
 * Sign-in results share a non-generic LoginResponse base. The generic form sets its state only
 * through its constructors, and each constructor sets one thing: the user, the error message, or
 * the flag.
 */
using Newtonsoft.Json;

namespace LanbeLia.Models
{
    /// <summary>
    /// Gives every LoginResponse&lt;T&gt; one common non-generic base type, which holds no data of
    /// its own.
    /// </summary>
    public class LoginResponse
    {
        public LoginResponse()
        {
        }
    }
}

namespace LanbeLia.Models
{
    /// <summary>
    /// Result of a sign-in with one provider: the user on success, or the error message.
    /// </summary>
    public class LoginResponse<T> : LoginResponse where T : class
    {
        /// <summary>
        /// Success is derived from the user being non-null, so a null user yields a failed response
        /// with no message.
        /// </summary>
        public LoginResponse(T userLogged)
        {
            UserLoggedIn = userLogged;
            SuccessfullLogin = userLogged != null;
        }

        /// <summary>
        /// SuccessfullLogin stays false and UserLoggedIn stays null. A null message gives a failure
        /// with no text.
        /// </summary>
        public LoginResponse(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Sets only the flag, so a true result here carries no user.
        /// </summary>
        public LoginResponse(bool successfullLogin)
        {
            SuccessfullLogin = successfullLogin;
        }

        public bool SuccessfullLogin { get; set; }
        public T UserLoggedIn { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// None of these constructors sets ErrorCode, so it stays 0 unless a caller assigns it.
        /// </summary>
        public int ErrorCode { get; set; }
    }
}
