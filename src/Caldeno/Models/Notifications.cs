/*
 * List item for a notification: Id, Title and Description plus the NotificationModel in Data, none
 * of which raise PropertyChanged.
 */
using Xamarin.Forms;

namespace Caldeno.Models
{
    public class Notifications : BaseItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }

        public Caldeno.Models.Api.NotificationModel Data { get; set; }
     
    }
}
