/*
 * Parameterless routing effect that resolves by the id "CaldeNo.BorderlessEntryEffect".
 */
using Xamarin.Forms;

namespace Caldeno.Effects
{
    public class BorderlessEntryEffect : RoutingEffect
    {
        public BorderlessEntryEffect() : base("CaldeNo.BorderlessEntryEffect")
        {
        }
    }
}
