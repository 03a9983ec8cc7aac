/*
 * Prism event that delivers a VeldafenGroup payload to every subscriber when published.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class DeleteGroupFromAllControllersRequestedEvent : PubSubEvent<VeldafenGroup>
    {
        public DeleteGroupFromAllControllersRequestedEvent()
        {
        }
    }
}
