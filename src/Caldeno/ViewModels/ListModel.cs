/*
 * Carries a recipe, a tip and a flag that starts true.
 */
namespace Caldeno.ViewModels
{
    public class ListModel
    {
        public Models.Recipe Recipe { get; set; }
        public Models.Tip Tip { get; set; }
        public bool IsRecipe { get; set; } = true;
    }
}
