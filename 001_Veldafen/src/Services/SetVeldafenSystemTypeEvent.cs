using System.Collections.Concurrent;
using Veldafen.Models.Controller;
using Prism.Events;

namespace Veldafen.Services
{
    /// <summary>
    /// Carries the controllers found; VeldafenSystemTypeService recomputes the system type from them.
    /// </summary>
    public class SetVeldafenSystemTypeEvent : PubSubEvent<ConcurrentBag<VeldafenController>>
    {
        public SetVeldafenSystemTypeEvent()
        {
        }
    }
}
