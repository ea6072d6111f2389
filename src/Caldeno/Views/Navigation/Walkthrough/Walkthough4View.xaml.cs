/*
 * Code-behind for a Xamarin.Forms view that only loads its XAML.
 */
using Xamarin.Forms;

namespace Caldeno.Views.Navigation.Walkthrough
{
    public partial class Walkthough4View : ContentView
    {
        public Walkthough4View()
        {
            // Builds the controls declared in the paired XAML markup.
            InitializeComponent();
        }
    }
}
