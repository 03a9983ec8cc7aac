/*
 * Payloadless Prism event; its class alone identifies the channel subscribers share.
 */
using Prism.Events;

namespace Veldafen.Services
{
    public class AllLightsAreOffEvent : PubSubEvent
    {
        public AllLightsAreOffEvent()
        {
        }
    }
}
