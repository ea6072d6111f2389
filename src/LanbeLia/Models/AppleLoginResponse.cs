/*
 * Apple sign-in result. Its two factories only forward to LoginResponse<AppleUser>: one wraps the
 * user, the other the error message.
 */
namespace LanbeLia.Models
{
    public class AppleLoginResponse : LoginResponse<AppleUser>
    {
        public AppleLoginResponse(AppleUser userLogged) : base(userLogged)
        {
        }

        public AppleLoginResponse(string errorMessage) : base(errorMessage)
        {
        }

        /// <summary>
        /// Passing a null user gives a response whose SuccessfullLogin is false.
        /// </summary>
        public static AppleLoginResponse CreateResponse(AppleUser userLogedIn) => new AppleLoginResponse(userLogedIn);

        public static AppleLoginResponse ErrorResponse(string errorMessage) => new AppleLoginResponse(errorMessage);
    }
}
