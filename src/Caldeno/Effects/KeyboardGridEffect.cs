/*
 * Parameterless routing effect that resolves by the id "CaldeNo.KeyboardGridEffect".
 */
using Xamarin.Forms;

namespace Caldeno.Effects
{
    public class KeyboardGridEffect : RoutingEffect
    {
        public KeyboardGridEffect() : base("CaldeNo.KeyboardGridEffect")
        {
        }
    }
}
