/*
 * Prism event that hands each subscriber a VeldafenChassisStatus payload when published.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class ChangeControllerDetailChassisTo : PubSubEvent<VeldafenChassisStatus>
    {
        public ChangeControllerDetailChassisTo()
        {
        }
    }
}
