/*
 * Picks a data template for each list item, giving a ListModel the Recipe template or the Tip
 * template according to its IsRecipe flag.
 */
using Caldeno.Models;
using Caldeno.ViewModels;
using Xamarin.Forms;

namespace Caldeno.Views.Navigation.Templates
{
    public class YourInfoTemplateSelector:DataTemplateSelector
    {
        public DataTemplate Recipe { get; set; }
        public DataTemplate Tip { get; set; }

        public YourInfoTemplateSelector()
        {
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Return the correct data template based on the item
            var model = item as ListModel;
            // Anything that is not a ListModel, including null, gets no template.
            return model!=null ?(model.IsRecipe ? Recipe: Tip):null;
        }

       
    }
}
