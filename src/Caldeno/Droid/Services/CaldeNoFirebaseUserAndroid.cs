/*
 * Maps a user model to and from Firebase Realtime Database data on Android. ToDictionary turns the
 * model into Java objects keyed by child names. GetUserFromDataSnapshot rebuilds the model from a
 * node, taking the id from the node key rather than from a child. ToDictionary never writes Id, so
 * the id exists only as the node's key.
 */
using Firebase.Database;
using Caldeno.Models;
using Java.Lang;
using System.Collections.Generic;

namespace Caldeno.Droid.Services
{
    /// <summary>
    /// Converts between CaldeNoFirebaseUser and database child keys. The key strings must match in
    /// both methods. PhoneNumber is stored as "phone" and CanChangeBirthDateString as
    /// "changedbirthdate".
    /// </summary>
    public class CaldeNoFirebaseUserAndroid
    {
        public static Dictionary<string, Java.Lang.Object> ToDictionary(CaldeNoFirebaseUser m, bool ignoreEmptyAndNull = false)
        {
            if (m != null)
            {
                // Each value is wrapped in a Java.Lang.String because the dictionary holds Java
                // objects rather than .NET strings.
                Dictionary<string, Java.Lang.Object> response = new Dictionary<string, Java.Lang.Object>();
                if (!string.IsNullOrWhiteSpace(m?.Email) || !ignoreEmptyAndNull)
                {
                    response.Add("email", new String(m?.Email));
                }
                if (!string.IsNullOrWhiteSpace(m?.PhoneNumber) || !ignoreEmptyAndNull)
                {
                    response.Add("phone", new String(m?.PhoneNumber));
                }
                if (!string.IsNullOrWhiteSpace(m?.Name) || !ignoreEmptyAndNull)
                {
                    response.Add("name", new String(m?.Name));
                }
                if (!string.IsNullOrWhiteSpace(m?.FatherLastName) || !ignoreEmptyAndNull)
                {
                    response.Add("fatherlastname", new String(m?.FatherLastName));
                }
                if (!string.IsNullOrWhiteSpace(m?.MotherLastName) || !ignoreEmptyAndNull)
                {
                    response.Add("motherlastname", new String(m?.MotherLastName));
                }
                if (!string.IsNullOrWhiteSpace(m?.Gender) || !ignoreEmptyAndNull)
                {
                    response.Add("gender", new String(m?.Gender));
                }
                if (!string.IsNullOrWhiteSpace(m?.BirthDate) || !ignoreEmptyAndNull)
                {
                    response.Add("birthdate", new String(m?.BirthDate));
                }
                if (!string.IsNullOrWhiteSpace(m?.MyTastes) || !ignoreEmptyAndNull)
                {
                    response.Add("mytastes", new String(m?.MyTastes));
                }
                if (!string.IsNullOrWhiteSpace(m?.CanChangeBirthDateString) || !ignoreEmptyAndNull)
                {
                    response.Add("changedbirthdate", new String(m?.CanChangeBirthDateString));
                }

                return response;
            }
            return null;
        }

        public static CaldeNoFirebaseUser GetUserFromDataSnapshot(DataSnapshot dataSnapshot)
        {
            if (dataSnapshot != null)
            {
                // A snapshot with no value means nothing is stored at that path, and this also
                // returns null rather than an empty user.
                if (dataSnapshot.GetValue(true) == null)
                {
                    return null;
                }

                string id = dataSnapshot?.Key;
                // A missing child becomes string.Empty rather than null. A present child is
                // converted with ToString, so a non-text value comes back as its text form.
                string email = dataSnapshot.HasChild("email") ? dataSnapshot.Child("email")?.GetValue(true)?.ToString() : string.Empty;
                string name = dataSnapshot.HasChild("name") ? dataSnapshot.Child("name")?.GetValue(true)?.ToString() : string.Empty;
                string fatherlastname = dataSnapshot.HasChild("fatherlastname") ? dataSnapshot.Child("fatherlastname")?.GetValue(true)?.ToString() : string.Empty;
                string motherlastname = dataSnapshot.HasChild("motherlastname") ? dataSnapshot.Child("motherlastname")?.GetValue(true)?.ToString() : string.Empty;
                string gender = dataSnapshot.HasChild("gender") ? dataSnapshot?.Child("gender").GetValue(true)?.ToString() : string.Empty;
                string phone = dataSnapshot.HasChild("phone") ? dataSnapshot?.Child("phone").GetValue(true)?.ToString() : string.Empty;
                string birthdate = dataSnapshot.HasChild("birthdate") ? dataSnapshot?.Child("birthdate")?.GetValue(true)?.ToString() : string.Empty;
                string mytastes = dataSnapshot.HasChild("mytastes") ? dataSnapshot?.Child("mytastes")?.GetValue(true)?.ToString() : string.Empty;
                string changedbirthdate = dataSnapshot.HasChild("changedbirthdate") ? dataSnapshot?.Child("changedbirthdate")?.GetValue(true)?.ToString() : string.Empty;

                // Id is the node key, and the other nine fields come from the children read above,
                // using the same key names as ToDictionary.
                CaldeNoFirebaseUser m = new CaldeNoFirebaseUser
                {
                    Id = id,
                    Email = email,
                    Name = name,
                    FatherLastName = fatherlastname,
                    MotherLastName = motherlastname,
                    PhoneNumber = phone,
                    Gender = gender,
                    BirthDate = birthdate,
                    MyTastes = mytastes,
                    CanChangeBirthDateString = changedbirthdate
                };
                return m;
            }
            return null;
        }
    }
}
