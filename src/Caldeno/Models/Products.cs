/*
 * A product shown with a recipe; Recipe's FromProductsArray overloads fill it.
 */
namespace Caldeno.Models
{
    public class Products : BaseItem
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }

    }
}
