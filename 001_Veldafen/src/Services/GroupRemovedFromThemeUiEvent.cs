/*
 * Prism event that delivers a VeldafenGroup payload to subscribers.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class GroupRemovedFromThemeUiEvent : PubSubEvent<VeldafenGroup>
    {
        public GroupRemovedFromThemeUiEvent()
        {
        }
    }
}
