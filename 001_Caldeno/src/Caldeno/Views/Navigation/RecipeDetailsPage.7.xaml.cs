using DLToolkit.Forms.Controls;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using FFImageLoading.Transformations;
using Caldeno.Commands;
using Caldeno.Constants;
using Caldeno.CustomControls.Shadows;
using Caldeno.Services.DataStores;
using Caldeno.Services.Factories;
using Caldeno.Services.Factories.Interfaces;
using Caldeno.ViewModels.Navigation;
using Caldeno.ViewModels.Navigation.Home;
using Caldeno.Views.Navigation.Templates;
using System.Linq.Expressions;
using UXDivers.Artina.Shared.Tab;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    public partial class RecipeDetailsPage : ContentPage
    {
        private DataTemplate CreateRecipeItemTemplate()
        {
            // The factory runs once per realized card, so each card gets its own recognizer.
            return new DataTemplate(() =>
            {
                var recipeTemplate = new RecipeTemplate();

                var tapGesture = new TapGestureRecognizer();
                // Each card's BindingContext is its recipe, so the command is looked up on the
                // nearest ancestor Page's BindingContext instead of the card's own. Without the
                // FindAncestor source, the path would resolve against the recipe and find no
                // command.
                tapGesture.SetBinding(
                    TapGestureRecognizer.CommandProperty,
                    new Binding(
                        "BindingContext.OnRecipeTapCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
                // The "." path passes the card's own BindingContext, so the command receives the
                // tapped recipe.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                recipeTemplate.GestureRecognizers.Add(tapGesture);
                return recipeTemplate;
            });
        }
    }
}
