/*
 * Routing effect resolved by the id "CaldeNo.BorderColorEffect", carrying a Color value.
 */
using Xamarin.Forms;

namespace Caldeno.Effects
{
    public class BorderColorEffect : RoutingEffect
    {
        public BorderColorEffect() : base("CaldeNo.BorderColorEffect")
        {
        }

        public Color Color { get; set; }
    }
}
