/*
 * Prism event carrying an AzureAnalyticsData payload; VeldafenSystemTypeService publishes one each
 * time it recomputes the system type.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class AnalyticsServiceTrackedEventRequestedEvent : PubSubEvent<AzureAnalyticsData>
    {
        public AnalyticsServiceTrackedEventRequestedEvent()
        {
        }
    }
}
