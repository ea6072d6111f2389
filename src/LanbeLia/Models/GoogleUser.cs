/*
 * Google account data on top of BaseUser's ids and tokens. It adds the name parts, email, photo,
 * server auth code and account details.
 */
namespace LanbeLia.Models
{
    public class GoogleUser : BaseUser
    {
        public string Email { get; set; }
        public string FamilyName { get; set; }
        public string GivenName { get; set; }
        public string PhotoUrl { get; set; }
        public string ServerAuthCode { get; set; }
        public string AccountName { get; set; }
        public string AccountType { get; set; }
    }
}
