/*
 * Facebook profile data on top of BaseUser, filled entirely through one constructor.
 */
namespace LanbeLia.Models
{
    public class FacebookUser : BaseUser
    {
        /// <summary>
        /// This is the only constructor, so every instance needs all six values. The token goes
        /// into Token, not into the inherited AccessToken or IdToken, and imageUrl goes into
        /// Picture.
        /// </summary>
        public FacebookUser(string id, string token, string firstName, string lastName, string email, string imageUrl)
        {
            Id = id;
            Token = token;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            Picture = imageUrl;
        }
        public string Token { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Picture { get; set; }
    }
}
