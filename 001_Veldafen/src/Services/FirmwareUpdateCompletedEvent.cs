using Prism.Events;

namespace Veldafen.Services
{
    /// <summary>
    /// Event emitted when all necessary firmware has been updated
    /// The Bool parameter indiciates whether or not the update was successful
    /// </summary>
    public class FirmwareUpdateCompletedEvent : PubSubEvent<bool>
    {
        /// <summary>
        /// Published once the whole firmware update sequence ends, with true on success.
        /// </summary>
        public FirmwareUpdateCompletedEvent()
        {
        }
    }
}
