/*
 * Two enums for Firebase sign-in: FirebaseSignInMethod lists actions, including Register,
 * SendEmailLink and DynamicLinkForLogin, while FirebaseUserType lists account kinds. Guest is 0 in
 * the first but 9 in the second, so casting one to the other by integer mismatches; convert by
 * name.
 */
namespace LanbeLia.Models
{
    public enum FirebaseSignInMethod
    {
        Guest,
        Register,
        EmailAndPassword,
        EmailLink,
        SendEmailLink,
        PhoneNumber,
        DynamicLinkForLogin,
        Google,
        Facebook,
        Twitter,
        Microsoft,
        LinkedIn,
        Apple
    }

    public enum FirebaseUserType
    {
        EmailAndPassword,
        EmailLink,
        PhoneNumber,
        Google,
        Facebook,
        Twitter,
        Microsoft,
        LinkedIn,
        Apple,
        Guest
    }
}
