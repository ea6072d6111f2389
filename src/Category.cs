/*
 * Selectable category holding CategoryItem entries; IsSelected and List setters go through the
 * inherited SetProperty, unlike plain Id, Name and Url.
 */
using System.Collections.Generic;

public class Category : Caldeno.Models.BaseItem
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

    /// <summary>
    /// Public field, so writing it directly bypasses SetProperty.
    /// </summary>
    public List<CategoryItem> _list;

    public List<CategoryItem> List
    {
        get
        {
            return _list;
        }
        set
        {
            SetProperty(ref _list, value);
        }

    }  

}
