/*
 * Prism event that hands each subscriber a VeldafenController payload when published.
 */
using Veldafen.Models.Controller;
using Prism.Events;

namespace Veldafen.Services
{
    public class ChangeControllerDetailTo : PubSubEvent<VeldafenController>
    {
        public ChangeControllerDetailTo()
        {
        }
    }
}
