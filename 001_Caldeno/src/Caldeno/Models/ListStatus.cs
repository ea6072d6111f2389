namespace Caldeno.Models
{
    /// <summary>
    /// Load state of a list view; None is the default value.
    /// </summary>
    public enum ListStatus
    {
        None,
        Loading,
        Refreshing,
        Empty,
        Reload,
        HasItems
    }
}
