/*
 * Payloadless Prism event; publishing it only notifies subscribers, with no data.
 */
using Prism.Events;

namespace Veldafen.Services
{
    public class DisableAnalyticsRequestedEvent : PubSubEvent
    {
        public DisableAnalyticsRequestedEvent()
        {
        }
    }
}
