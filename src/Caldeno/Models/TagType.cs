/*
 * Tag layouts; with no None member, the default value is Type1.
 */
namespace Caldeno.Models
{
    public enum TagType
    {
        Type1,
        Type1_TitleImage,
        Type2
    }
}
