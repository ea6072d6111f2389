/*
 * Bindable list entry that wraps a ListTopModel in Data. Only Padding and IsSelected raise
 * PropertyChanged, so bindings do not see changes to Id, Name or Data after creation.
 */
using LanbeLia.Models.Api;
using Xamarin.Forms;

namespace Caldeno.Models
{
    public class ListTop : BaseItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public ListTopModel Data { get; set; }

        private Thickness _padding;
        public Thickness Padding 
        {
            get
            {
                return _padding;
            }
            set
            {
                SetProperty(ref _padding, value, nameof(Padding), null);
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                SetProperty(ref _isSelected, value, nameof(IsSelected), null);
            }
        }
        public ListTop()
        {
        }
    }
}
