/*
 * Code-behind for a content view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Walkthrough
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Walkthough3View : ContentView
	{
		public Walkthough3View ()
		{
			// Builds the child elements declared in the paired XAML markup.
			InitializeComponent ();
		}
	}
}
