/*
 * Prism event whose payload is a CheckForDuplicateControllerData instance from Models.EventData.
 */
using Veldafen.Models.EventData;
using Prism.Events;

namespace Veldafen.Services
{
    public class CheckForDuplicateControllerEvent : PubSubEvent<CheckForDuplicateControllerData>
    {
        public CheckForDuplicateControllerEvent()
        {
        }
    }
}
