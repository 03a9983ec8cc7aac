/*
 * Prism event that hands each subscriber a VeldafenFirmware payload when published.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class ChangeControllerDetailFirmwareTo : PubSubEvent<VeldafenFirmware>
    {
        public ChangeControllerDetailFirmwareTo()
        {
        }
    }
}
