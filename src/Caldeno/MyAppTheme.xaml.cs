using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MyAppTheme : ResourceDictionary
    {
        /// <summary>
        /// The app's own colours; App.xaml merges it and Settings.SetTheme falls back to it.
        /// </summary>
        public MyAppTheme()
        {
            InitializeComponent();
        }
    }
}
