/*
 * Resource dictionary filled from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno
{
	[XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public partial class GrialEnterpriseTheme : ResourceDictionary
	{
		public GrialEnterpriseTheme ()
		{
			// Without this call the dictionary stays empty.
			InitializeComponent ();
		}
	}
}
