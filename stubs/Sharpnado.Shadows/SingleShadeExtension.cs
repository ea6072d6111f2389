// Stand-in for Sharpnado.Shadows: {sh:SingleShade ...} in XAML, giving a one-item list of Shade.
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Sharpnado.Shades
{
    public class SingleShadeExtension : IMarkupExtension<IEnumerable<Shade>>
    {
        public Color Color { get; set; } = Color.Black;

        public Point Offset { get; set; }

        public double BlurRadius { get; set; }

        public double Opacity { get; set; } = 1;

        public IEnumerable<Shade> ProvideValue(IServiceProvider serviceProvider)
        {
            return new List<Shade>
            {
                new Shade
                {
                    Color = Color,
                    Offset = Offset,
                    BlurRadius = BlurRadius,
                    Opacity = Opacity,
                },
            };
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }
    }
}
