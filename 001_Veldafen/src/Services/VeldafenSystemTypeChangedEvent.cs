/*
 * Prism event; VeldafenSystemTypeService publishes the new system type after resetting theme
 * limits.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class VeldafenSystemTypeChangedEvent : PubSubEvent<VeldafenSystemType>
    {
    }
}
