/*
 * Menu destinations; unlike Tabs it has Wizard but no Search or Suggest.
 */
namespace Caldeno.Models
{
    public enum Menus
    {
        None,
        Home,
        Recipes,
        Tips, 
        Favorites,
        Profile,
        Wizard
    }
}
