/*
 * Extends FirebaseUser with profile fields and uses the inherited SetProperty and
 * OnPropertyChanged, so that a change to CanChangeBirthDateString also notifies the derived
 * CanChangeBirthDate. FullName is computed on each read and raises no notifications of its own.
 * The nested DBTable holds the table and column names of the user record.
 */
using LanbeLia.Models;

namespace Caldeno.Models
{
    public class CaldeNoFirebaseUser : FirebaseUser
    {
        public string Name { get; set; }
        public string FatherLastName { get; set; }
        public string MotherLastName { get; set; }
        public string Gender { get; set; }
        public string BirthDate { get; set; }

        /// <summary>
        /// Kept as a string flag that starts as "0", so a new user may change the birth date.
        /// </summary>
        private string _canChangeBirthDateString = "0";
        public string MyTastes { get; set; } = "";

        public  bool CanChangeBirthDate { 
            get
            {
                // Only the exact string "1" locks the birth date; "0", null or any other value
                // leaves it changeable.
                return CanChangeBirthDateString != "1";
            }
        }
        public string CanChangeBirthDateString 
        { 
            get
            {
                return _canChangeBirthDateString;
            }
            set
            {
                if (SetProperty(ref _canChangeBirthDateString, value, nameof(CanChangeBirthDateString), null))
                {
                    OnPropertyChanged(nameof(CanChangeBirthDate));
                }
            } 
        }

        public string FullName
        {
            get
            {
                // Appends each non-blank part with one separating space and skips blank parts:
                // Name "X", a blank FatherLastName and MotherLastName "Z" give "X Z". The parts
                // are not trimmed.
                string fullname = "";
                if (!string.IsNullOrWhiteSpace(Name))
                {
                    fullname += Name;
                }
                if (!string.IsNullOrWhiteSpace(FatherLastName))
                {
                    if (!string.IsNullOrWhiteSpace(fullname))
                    {
                        fullname += " ";
                    }
                    fullname += FatherLastName;
                }
                if (!string.IsNullOrWhiteSpace(MotherLastName))
                {
                    if (!string.IsNullOrWhiteSpace(fullname))
                    {
                        fullname += " ";
                    }
                    fullname += MotherLastName;
                }
                

                
                return fullname;
            }
        }

        public CaldeNoFirebaseUser()
        {
        }
        /// <summary>
        /// Names of the usersInfo table and its columns, one per profile property, plus Id, Email
        /// and PhoneNumber, which this class does not declare itself.
        /// </summary>
        public static class DBTable
        {
            public const string TableName = "usersInfo";
            public const string Id = "id";
            public const string Name = "name";
            public const string FatherLastName = "fatherlastname";
            public const string MotherLastName = "motherlastname";
            public const string Email = "email";
            public const string PhoneNumber = "phone";
            public const string Gender = "gender";
            public const string BirthDate = "birthdate";
            public const string CanChangeBirthDate = "changedbirthdate";
            public const string MyTastes = "mytastes";
        }
    }
}
