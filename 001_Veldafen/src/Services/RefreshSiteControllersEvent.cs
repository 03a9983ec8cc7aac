/*
 * Payloadless Prism event; subscribers receive the notification itself and no data.
 */
using Veldafen.Models.Sites;
using Prism.Events;

namespace Veldafen.Services
{
    public class RefreshSiteControllersEvent : PubSubEvent
    {
        public RefreshSiteControllersEvent()
        {
        }
    }
}
