/*
 * One selectable wizard tile with size, font and margin values. Only Opacity raises
 * PropertyChanged, starting at 1, so it is the one value a binding tracks after creation.
 */
using Xamarin.Forms;

namespace Caldeno.Models
{
    public class WizardItemModel : BaseItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string Category { get; set; }
        public double ImmageHeight { get; set; }
        public double ImageWidth { get; set; }
        public double FontSize { get; set; }
        public string GroupId { get; set; }
        public Thickness ItemsMargin { get; set; }
        private double _opacity = 1;
        public double Opacity 
        {
            get => _opacity;
            set 
            {
                SetProperty(ref _opacity, value, nameof(Opacity), null);
            } 
        }
    }
}
