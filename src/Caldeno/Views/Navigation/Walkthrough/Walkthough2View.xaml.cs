/*
 * Content view whose visual tree is defined entirely in its paired XAML markup.
 */
using Xamarin.Forms;

namespace Caldeno.Views.Navigation.Walkthrough
{
    public partial class Walkthough2View : ContentView
    {
        public Walkthough2View()
        {
            // Builds the child elements declared in the XAML file.
            InitializeComponent();
        }
    }
}
