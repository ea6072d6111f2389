/*
 * An empty class with no members, so any JSON deserialized into it keeps no fields.
 */
namespace LanbeLia.Models
{
    public class ListTopItemResponse
    {
    }
}
