namespace Caldeno.Models
{
    //Items that will be shown in the list item 3
    public enum Flavour
    {
        /// <summary>
        /// None is the default value of this enum.
        /// </summary>
        None,

        Sweet,

        Salty,

        Spicy,

        Acid
    }
}
