using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabControliOSResources : ResourceDictionary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TabControliOSResources"/> class.
        /// </summary>
        public TabControliOSResources()
        {
            // Loads the styles and templates declared in the paired XAML into this dictionary;
            // without it the dictionary stays empty.
            this.InitializeComponent();
        }
    }
}
