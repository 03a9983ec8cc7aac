/*
 * Prism event that delivers a VeldafenTheme payload to every subscriber when published.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class DeleteThemeFromAllControllersRequestedEvent : PubSubEvent<VeldafenTheme>
    {
        public DeleteThemeFromAllControllersRequestedEvent()
        {
        }
    }
}
