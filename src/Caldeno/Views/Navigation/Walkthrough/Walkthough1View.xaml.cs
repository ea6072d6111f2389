/*
 * Code-behind view whose constructor only loads its XAML layout.
 */
using Xamarin.Forms;

namespace Caldeno.Views.Navigation.Walkthrough
{
	public partial class Walkthough1View : ContentView
	{
        public Walkthough1View()
        {
            InitializeComponent();
        }
    }
}
