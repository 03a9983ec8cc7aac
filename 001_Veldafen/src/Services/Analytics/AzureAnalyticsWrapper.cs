/*
 * Passes the event name and properties unchanged to App Center's static call, putting it behind an
 * injectable interface.
 */
using System.Collections.Generic;
using AppCenterAnalytics = Microsoft.AppCenter.Analytics.Analytics;

namespace Veldafen.Services.Analytics
{
    /// <summary>
    /// Sends analytics events to App Center.
    /// </summary>
    public class AzureAnalyticsWrapper : IAzureAnalyticsWrapper
    {
        public void TrackEvent(string eventType, Dictionary<string, string> eventArgs)
        {
            AppCenterAnalytics.TrackEvent(eventType, eventArgs);
        }
    }
}
