/*
 * Meal style choices; None is 0 and is the default value.
 */
namespace Caldeno.Models
{
    public enum MealStyle
    {
        None,
        QuickAndEasy,
        Healthy,
        InFamily,
        ForChildren,
        Takeaway
    }
}
