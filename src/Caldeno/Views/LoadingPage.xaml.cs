using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views
{
    /// <summary>
    /// The busy overlay that BaseViewModel shows modally while IsBusy is true.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPage : ContentPage
    {
        public LoadingPage()
        {
            InitializeComponent();
        }
    }
}
