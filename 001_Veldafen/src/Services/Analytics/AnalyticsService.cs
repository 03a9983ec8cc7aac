/*
 * Subscribes in its constructor to two app-wide events and keeps no other state: a tracked-event
 * request passes its type and properties straight to the wrapper, and a disable request drops that
 * first subscription.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services.Analytics
{
    /// <summary>
    /// Hands every AnalyticsServiceTrackedEventRequestedEvent to the analytics wrapper, until a
    /// DisableAnalyticsRequestedEvent turns tracking off for the rest of the session.
    /// </summary>
    public class AnalyticsService : IAnalyticsService
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IAzureAnalyticsWrapper _azureAnalyticsWrapper;

        public AnalyticsService(IEventAggregator eventAggregator, IAzureAnalyticsWrapper azureAnalyticsWrapper)
        {
            _eventAggregator = eventAggregator;
            _azureAnalyticsWrapper = azureAnalyticsWrapper;

            // Tracking begins as soon as the service is built, since these subscriptions are its
            // only wiring.
            _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Subscribe(OnTrackedEventRequested);
            _eventAggregator.GetEvent<DisableAnalyticsRequestedEvent>().Subscribe(OnDisableAnalyticsRequested);
        }

        private void OnTrackedEventRequested(AzureAnalyticsData analyticsData)
        {
            _azureAnalyticsWrapper.TrackEvent(analyticsData.EventType, analyticsData.EventArgs);
        }

        private void OnDisableAnalyticsRequested()
        {
            // Only the tracking subscription is removed, and nothing here adds it back.
            _eventAggregator.GetEvent<AnalyticsServiceTrackedEventRequestedEvent>().Unsubscribe(OnTrackedEventRequested);
        }
    }
}
