/*
 * Plain holder for a local notification's texts, category and item id, with no change
 * notifications.
 */
namespace Caldeno.Models
{
    public class LocalNotificationInfo
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string SummaryMessage { get; set; }
        public string Category { get; set; }
        public string ItemId { get; set; }
    }
}
