using Xamarin.Forms;

namespace Caldeno.Effects
{
    public enum Orientation
    {
        Horizontal,
        Vertical
    }
    public class GradientBackgroundColorViewEffect : RoutingEffect
    {
        /// <summary>
        /// This id is spelled "Caldeno" while the other effects use "CaldeNo"; the platform
        /// registration must match it exactly.
        /// </summary>
        public GradientBackgroundColorViewEffect() : base("Caldeno.GradientBackgroundColorViewEffect")
        {
        }

        public Orientation Orientation { get; set; }
    }
}
