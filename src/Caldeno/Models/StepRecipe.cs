/*
 * One preparation step; Number is empty for lines without a leading digit.
 */
namespace Caldeno.Models
{
    public class StepRecipe : BaseItem
    {
        public string Description { get; set; }
        public string Number { get; set; }
    }
}
