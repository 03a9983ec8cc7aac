/*
 * Prism event that delivers a VeldafenController payload to every subscriber when published.
 */
using Veldafen.Models.Controller;
using Prism.Events;

namespace Veldafen.Services
{
    public class VeldafenServiceResolvedEvent : PubSubEvent<VeldafenController>
    {
        public VeldafenServiceResolvedEvent()
        {
        }
    }
}
