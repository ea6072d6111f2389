// Stand-in for Sharpnado.Shadows: Shadows, a container that draws drop shadows (Shades) around
// its Content. Without renderers nothing is drawn; CornerRadius and Shades are kept. Shades is
// also usable as an attached property on any element.
using System.Collections.Generic;
using Xamarin.Forms;

namespace Sharpnado.Shades
{
    public class Shadows : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(Shadows), 0);

        public static readonly BindableProperty ShadesProperty =
            BindableProperty.CreateAttached("Shades", typeof(IEnumerable<Shade>), typeof(Shadows), null);

        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public IEnumerable<Shade> Shades
        {
            get { return (IEnumerable<Shade>)GetValue(ShadesProperty); }
            set { SetValue(ShadesProperty, value); }
        }

        public static IEnumerable<Shade> GetShades(BindableObject bindable)
        {
            return (IEnumerable<Shade>)bindable.GetValue(ShadesProperty);
        }

        public static void SetShades(BindableObject bindable, IEnumerable<Shade> value)
        {
            bindable.SetValue(ShadesProperty, value);
        }
    }
}
