/*
 * Routing effect for "CaldeNo.SafeAreaPaddingEffect" with a SafeAreOn setting. Its nested EffectOn
 * enum is also used by SafeAreaMarginEffect.
 */
using Xamarin.Forms;

namespace Caldeno.Effects
{
    public class SafeAreaPaddingEffect : RoutingEffect
    {

        public enum EffectOn
        {
            Top,
            Bottom,
            Both
        }
        public SafeAreaPaddingEffect() : base("CaldeNo.SafeAreaPaddingEffect")
        {
        }

        public EffectOn SafeAreOn { get; set; }
    }
}
