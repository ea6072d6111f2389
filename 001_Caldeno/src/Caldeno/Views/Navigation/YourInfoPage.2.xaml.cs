using Caldeno.Views.Navigation.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YourInfoPage : ContentPage
    {
        /// <summary>
        /// Each DataTemplate factory builds a fresh view for every item shown, so no card or tip
        /// view is shared between items.
        /// </summary>
        private readonly DataTemplate recipeGridItemTemplate = new DataTemplate(() => new RecipeGridYourInfoTemplateView());

        private readonly DataTemplate tipsItemTemplate = new DataTemplate(() => new TipsYourInfoTemplate());

        public YourInfoPage()
        {
            InitializeComponent();
        }
    }
}
