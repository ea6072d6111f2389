/*
 * Firebase sign-in result. The constructors are private, so its static factories are the only way
 * to build one. They give three outcomes: a user response, a success flag without a user, or an
 * error message.
 */
namespace LanbeLia.Models
{
    public class FirebaseLoginResponse : LoginResponse<FirebaseUser>
    {
        private FirebaseLoginResponse(bool successfulllogin) : base(successfulllogin)
        {
            
        }

        /// <summary>
        /// A null user, whether explicit or from the default, leaves SuccessfullLogin false.
        /// </summary>
        private FirebaseLoginResponse(FirebaseUser userLogged = null) : base(userLogged)
        {
            
        }
        private FirebaseLoginResponse(string errorMessage) : base(errorMessage)
        {
        }

        public static FirebaseLoginResponse CreateResponse(FirebaseUser userLogedIn) => new FirebaseLoginResponse(userLogedIn);

        /// <summary>
        /// Marks the login successful while UserLoggedIn stays null, so callers must not expect a
        /// user from this outcome.
        /// </summary>
        public static FirebaseLoginResponse SuccessResponse() => new FirebaseLoginResponse(true);

        /// <summary>
        /// Builds the same error result as ErrorResponse. A bare null argument here is ambiguous
        /// with the FirebaseUser overload and fails to compile.
        /// </summary>
        public static FirebaseLoginResponse CreateResponse(string errorMessage) => new FirebaseLoginResponse(errorMessage);

        public static FirebaseLoginResponse ErrorResponse(string errorMessage) => new FirebaseLoginResponse(errorMessage);
    }
}
