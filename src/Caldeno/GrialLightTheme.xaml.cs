/*
 * Second resource dictionary populated from its own build-time-compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno
{
	[XamlCompilationAttribute (XamlCompilationOptions.Compile)]
    public partial class GrialLightTheme : ResourceDictionary
	{
		public GrialLightTheme ()
		{
			// Loads the XAML-declared resources into this instance.
			InitializeComponent ();
		}
	}
}
