/*
 * Prism event that delivers a VeldafenGroup payload to subscribers.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class IlluminateGroupRequestedEvent : PubSubEvent<VeldafenGroup>
    {
        public IlluminateGroupRequestedEvent()
        {
        }
    }
}
