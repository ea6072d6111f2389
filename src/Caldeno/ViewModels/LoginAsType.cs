/*
 * Login methods; Guest is 0, so unset values read as Guest.
 */
namespace Caldeno.ViewModels
{
    public enum LoginAsType
    {
        Guest,
        EmailAndPassword,
        Facebook,
        Google,
        Apple,
        Firebase
    }
}
