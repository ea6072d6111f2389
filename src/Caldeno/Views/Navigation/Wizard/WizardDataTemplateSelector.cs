/*
 * Picks which of three settable data templates renders a wizard item, keyed on its template type.
 */
using Xamarin.Forms;
using Caldeno.Models;
namespace Caldeno.Views.Navigation.Wizard
{
    public class WizardDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Templates stay null until assigned, and the selector returns them as held.
        /// </summary>
        public DataTemplate Wizard1TitleImage { get; set; }
        public DataTemplate Wizard1 { get; set; }
        public DataTemplate Wizard2 { get; set; }

        public WizardDataTemplateSelector()
        {
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var data = item as WizardModel;

            if(data != null)
            {
                switch (data.WizardTemplateType)
                {
                    case TagType.Type1: return Wizard1;
                    case TagType.Type1_TitleImage: return Wizard1TitleImage;
                    case TagType.Type2: return Wizard2;
                    // An unmatched type yields null, so no template is chosen.
                    default: return null;
                }
            }

            // Items that aren't a WizardModel, including a null item, fall back to the first
            // template.
            return Wizard1;
        }
    }
}
