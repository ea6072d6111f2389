/*
 * Code-behind for a content view whose XAML markup is compiled and loaded on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Walkthrough
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Walkthough5View : ContentView
    {
        public Walkthough5View()
        {
            // Builds the XAML-declared elements; named elements stay null before this call.
            InitializeComponent();
        }
    }
}
