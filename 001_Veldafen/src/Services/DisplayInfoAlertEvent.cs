/*
 * Prism event whose payload is an InfoAlertArgs instance for subscribers.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class DisplayInfoAlertEvent : PubSubEvent<InfoAlertArgs>
    {
        public DisplayInfoAlertEvent()
        {
        }
    }
}
