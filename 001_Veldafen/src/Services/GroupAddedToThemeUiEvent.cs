/*
 * Prism event that delivers a VeldafenGroup payload to subscribers.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class GroupAddedToThemeUiEvent : PubSubEvent<VeldafenGroup>
    {
        public GroupAddedToThemeUiEvent()
        {
        }
    }
}
