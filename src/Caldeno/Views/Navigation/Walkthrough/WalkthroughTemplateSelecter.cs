/*
 * Chooses one of five data templates for each bound item by matching the item, expected as the
 * string "1" to "5", to the template property of that number.
 */
using Xamarin.Forms;

namespace Caldeno.Views.Navigation.Walkthrough
{
    public class WalkthroughTemplateSelecter : DataTemplateSelector
    {
        public DataTemplate Walkthrough1 { get; set; }

        public DataTemplate Walkthrough2 { get; set; }

        public DataTemplate Walkthrough3 { get; set; }

        public DataTemplate Walkthrough4 { get; set; }

        public DataTemplate Walkthrough5 { get; set; }

        public WalkthroughTemplateSelecter()
        {
        }

        protected override DataTemplate OnSelectTemplate(object item,
            BindableObject container)
        {
            // Non-string items become null here, and strings other than the exact texts "1" to "5"
            // (such as "01") match no case; both reach the null return.
            var val = item as string;
            if (val != null) 
            {
                switch (val)
                {
                    case "1":
                        return Walkthrough1;
                    case "2":
                        return Walkthrough2;
                    case "3":
                        return Walkthrough3;
                    case "4":
                        return Walkthrough4;
                    case "5":
                        return Walkthrough5;
                }
            }
            return null;
        }

    }
}
