/*
 * Named meal slots; None is 0, so unset values default to it.
 */
namespace Caldeno.Models
{
    public enum Meal
    {
        None,
        Breakfast,
        Lunch,
        Dinner,
        Snack
    }
}
