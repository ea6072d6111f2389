namespace Caldeno.Models
{
    //Items that will be shown in the list item 2
    public enum DishCategory
    {
        /// <summary>
        /// None is the default value of this enum.
        /// </summary>
        None,

        Protein,

        Pasta,

        Chicken,

        Seafood,

        Desserts,

        Entree,

        CreamAndSoups,         //Sopas y Cremas

        MainCourse,            //Plato principal

        Beberage,

        Salads,

        Vegan,                  //Vegana

        Vegetarian              //Vegetariano
    }
}
