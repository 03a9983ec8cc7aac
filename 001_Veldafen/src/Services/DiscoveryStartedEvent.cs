/*
 * Payloadless Prism event; subscribers receive the notification itself and no data.
 */
using Prism.Events;

namespace Veldafen.Services
{
    public class DiscoveryStartedEvent : PubSubEvent
    {
        public DiscoveryStartedEvent()
        {
        }
    }
}
