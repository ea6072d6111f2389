/*
 * Code-behind page that builds its XAML layout on top of WizardViewTemplate.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Wizard
{
    public partial class Wizard3View : Templates.WizardViewTemplate
    {
        public Wizard3View()
        {
            // Creates the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
