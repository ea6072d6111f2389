namespace Caldeno.Models
{
    //Items that will be shown in the list item for Gender selection
    public enum GenderCat
    {
        /// <summary>
        /// None is the default value of this enum.
        /// </summary>
        None,
        Male,
        Female
    }
}
