/*
 * Wizard page code-behind whose constructor only loads the page's XAML layout onto the wizard
 * template base.
 */
using System.Runtime.CompilerServices;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Wizard {
    public partial class Wizard2View : Caldeno.Views.Navigation.Templates.WizardViewTemplate {
        public Wizard2View ()
        {
            // Named XAML elements stay null until this call builds the markup.
            InitializeComponent ();
        }
    }
}
