/*
 * Google sign-in result that forwards to LoginResponse<GoogleUser>. A GoogleUser argument gives a
 * success, and a null user gives SuccessfullLogin false.
 */
namespace LanbeLia.Models
{
    public class GoogleLoginResponse : LoginResponse<GoogleUser>
    {
        public GoogleLoginResponse(GoogleUser userLogged) : base(userLogged)
        {
        }

        public GoogleLoginResponse(string errorMessage) : base(errorMessage)
        {
        }

        public static GoogleLoginResponse CreateResponse(GoogleUser userLogedIn) => new GoogleLoginResponse(userLogedIn);

        /// <summary>
        /// This overload is chosen by the string argument and builds the error result. A bare null
        /// is ambiguous between the two overloads.
        /// </summary>
        public static GoogleLoginResponse CreateResponse(string errorMessage) => new GoogleLoginResponse(errorMessage);
    }
}
