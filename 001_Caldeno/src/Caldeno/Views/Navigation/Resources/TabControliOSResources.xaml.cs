using Xamarin.Forms;

namespace Caldeno.Views.Navigation.Resources
{
    public partial class TabControliOSResources : ResourceDictionary
    {
        /// <summary>
        /// InitializeComponent must run first; it loads the XAML-defined resources into this
        /// dictionary.
        /// </summary>
        public TabControliOSResources()
        {
            InitializeComponent();
        }
    }
}
