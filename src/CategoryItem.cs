/// <summary>
/// Selectable entry within a Category's list; only IsSelected goes through the inherited
/// SetProperty, while Id, Name and Url are plain properties.
/// </summary>
public class CategoryItem : Caldeno.Models.BaseItem
{
    public string Id { get; set; }

    public string Name { get; set; }

    public string Url { get; set; }

    private bool _isSelected;

    public bool IsSelected
    {
        get
        {
            return _isSelected;
        }
        set
        {
            SetProperty(ref _isSelected, value);
        }

    }    

}
