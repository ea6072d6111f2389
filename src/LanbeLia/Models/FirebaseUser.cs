/*
 * Firebase account data on top of BaseUser's ids and tokens, tagged with a FirebaseSignInMethod
 * value in UserType.
 */
namespace LanbeLia.Models
{
    public class FirebaseUser : BaseUser
    {
        public string Email { get; set; }
        public string PhoneNumber { get; set; }
        public string PhotoUrl { get; set; }
        public FirebaseSignInMethod UserType { get; set; }
    }
}
