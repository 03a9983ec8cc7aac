/*
 * Prism event that delivers a FirmwareType value to every subscriber when published.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class FirmwareUpdateBeganForTypeEvent : PubSubEvent<FirmwareType>
    {
        public FirmwareUpdateBeganForTypeEvent()
        {
        }
    }
}
