using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Caldeno.Views.Navigation.Templates;

namespace Caldeno.Views.Navigation
{
    [DesignTimeVisible(false)]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipDetailsPage : ContentPage
    {
        public TipDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the item template for the further-tips list. Each item gets its own tap
        /// recognizer, so a tap passes that tip to the page's open-tip command.
        /// </summary>
        private static DataTemplate CreateTipItemTemplate()
        {
            return new DataTemplate(() =>
            {
                //Tips

                Tips2Templates template = new Tips2Templates();

                TapGestureRecognizer tap = new TapGestureRecognizer();

                // The item's own binding context is the tip, so the command is looked up on the
                // nearest ancestor Page's BindingContext instead.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    path: "BindingContext.OnTipTapCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));

                // "." binds the parameter to the item itself, so the command receives the tapped
                // tip.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                template.GestureRecognizers.Add(tap);

                return template;
            });
        }

        /// <summary>
        /// Same pattern as the tip template, but routes the tapped recipe to OnRecipeTapCommand.
        /// </summary>
        private static DataTemplate CreateRecipeItemTemplate()
        {
            return new DataTemplate(() =>
            {
                RecipeTemplate template = new RecipeTemplate();

                TapGestureRecognizer tap = new TapGestureRecognizer();

                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    path: "BindingContext.OnRecipeTapCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));

                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

                template.GestureRecognizers.Add(tap);

                return template;
            });
        }
    }
}
