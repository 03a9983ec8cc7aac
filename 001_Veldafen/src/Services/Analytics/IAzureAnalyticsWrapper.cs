/*
 * Sends a named analytics event together with string key/value properties.
 */
using System.Collections.Generic;

namespace Veldafen.Services.Analytics
{
    public interface IAzureAnalyticsWrapper
    {
        void TrackEvent(string eventType, Dictionary<string, string> eventArgs);
    }
}
