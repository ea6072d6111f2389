/*
 * A Xamarin.Forms content view that sets up its components when constructed.
 */
using Xamarin.Forms.Xaml;

namespace Caldeno
{
    public partial class BrandBlock : Xamarin.Forms.ContentView
    {
        public BrandBlock() { InitializeComponent(); }
    }
}
