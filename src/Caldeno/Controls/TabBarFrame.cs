/*
 * Subclasses Frame without adding any state or behavior, giving it a separate type name.
 */
using Xamarin.Forms;

namespace Caldeno.Controls
{
    public class TabBarFrame : Frame
    {
        public TabBarFrame()
        {
        }
    }
}
