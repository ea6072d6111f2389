// Stands in for the phone's notification center, which the Android part would hand the app as
// IPushNotificationService: the notifications shown in it are kept by id, and the app removes one
// once it has handled that push.
using System.Collections.Generic;
using System.Linq;
using LanbeLia.Services;

namespace Caldeno.Services.Stub
{
    public class PushNotificationServiceStandIn : IPushNotificationService
    {
        readonly List<string> shown = new List<string>();

        public IReadOnlyList<string> Shown
        {
            get { lock (shown) return shown.ToList(); }
        }

        /// <summary>
        /// The phone shows a push with this id in its notification center.
        /// </summary>
        public void Show(string id)
        {
            lock (shown) shown.Add(id);
        }

        public void DeleteNotificationFromNotificationCenter(string id)
        {
            lock (shown) shown.Remove(id);
        }
    }
}
