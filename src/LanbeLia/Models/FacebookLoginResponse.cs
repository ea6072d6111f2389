/*
 * Facebook sign-in result. Both factories share the name CreateResponse, and the argument type
 * picks the overload: a FacebookUser gives a success, a string gives an error.
 */
namespace LanbeLia.Models
{
    public class FacebookLoginResponse : LoginResponse<FacebookUser>
    {
        public FacebookLoginResponse(FacebookUser userLogged) : base(userLogged)
        {

        }
        public FacebookLoginResponse(string errorMessage) : base(errorMessage)
        {
        }

        public static FacebookLoginResponse CreateResponse(FacebookUser userLogedIn) => new FacebookLoginResponse(userLogedIn);

        /// <summary>
        /// A bare null argument matches both overloads and fails to compile, so cast it to pick
        /// one.
        /// </summary>
        public static FacebookLoginResponse CreateResponse(string errorMessage) => new FacebookLoginResponse(errorMessage);
    }
}
