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
        HasItems,
        // Names the view models use for the same states.
        Success = HasItems,
        Loaded = HasItems,
        Completed = HasItems,
        Items = HasItems,
        NoData = Empty,
        NotDataFound = Empty,
        Error = Reload,
        ErrorLoaded = Reload
    }
}
