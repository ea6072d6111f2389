/*
 * Code-behind for a wizard page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Wizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Wizard4View : Templates.WizardViewTemplate
    {
        public Wizard4View()
        {
            // Builds the controls declared in XAML, which stay null until this call.
            InitializeComponent();
        }
    }
}
