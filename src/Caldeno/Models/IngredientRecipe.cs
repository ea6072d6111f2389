/*
 * One ingredient line; Recipe's parser sets IsFirst and IsLast.
 */
namespace Caldeno.Models
{
    public class IngredientRecipe : BaseItem
    {
        public string Name { get; set; }

        public bool IsFirst { get; set; }
        public bool IsLast { get; set; }
    }
}
