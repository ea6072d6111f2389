/*
 * Code-behind for a wizard view deriving from WizardViewTemplate, with XAML compiled at build
 * time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Wizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Wizard1View : Templates.WizardViewTemplate
    {
        public Wizard1View()
        {
            // Builds the controls declared in the XAML; skipping this leaves the view empty.
            InitializeComponent();
        }
    }
}
