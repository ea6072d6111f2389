/*
 * Routing effect for "CaldeNo.SafeAreaMarginEffect" that reuses SafeAreaPaddingEffect.EffectOn to
 * carry a Top, Bottom or Both choice.
 */
using Xamarin.Forms;

namespace Caldeno.Effects
{
    public class SafeAreaMarginEffect : RoutingEffect
    {
        public SafeAreaMarginEffect() : base("CaldeNo.SafeAreaMarginEffect")
        {
        }

        public SafeAreaPaddingEffect.EffectOn SafeAreOn { get; set; }
    }
}
