/*
 * Prism event that delivers a FirmwareUpdateResults payload to every subscriber when published.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class FirmwareUpdateFinishedForTypeEvent : PubSubEvent<FirmwareUpdateResults>
    {
        public FirmwareUpdateFinishedForTypeEvent()
        {
        }
    }
}
