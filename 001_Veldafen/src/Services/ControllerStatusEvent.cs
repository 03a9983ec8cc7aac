/*
 * Prism event that delivers a VeldafenController payload to subscribers.
 */
using Veldafen.Models.Controller;
using Prism.Events;

namespace Veldafen.Services
{
    public class ControllerStatusEvent: PubSubEvent<VeldafenController>
    {
        public ControllerStatusEvent()
        {
        }
    }
}
