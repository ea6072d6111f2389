// Stand-in for Sharpnado.Shadows: one drop shadow (colour, offset, blur and opacity).
using Xamarin.Forms;

namespace Sharpnado.Shades
{
    public class Shade
    {
        public Color Color { get; set; } = Color.Black;

        public Point Offset { get; set; }

        public double BlurRadius { get; set; }

        public double Opacity { get; set; } = 1;
    }
}
