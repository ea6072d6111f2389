/*
 * Tab identifiers; unlike Menus it adds Search and Suggest, not Wizard.
 */
namespace Caldeno.Models
{
    public enum Tabs
    {
        None,
        Home,
        Recipes,
        Tips,
        Favorites,
        Profile,
        Search, 
        Suggest
    }
}
