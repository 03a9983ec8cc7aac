using System.Collections.Generic;

namespace Veldafen.Models
{
    /// <summary>
    /// One analytics event: its type (the event name) and its properties.
    /// </summary>
    public class AzureAnalyticsData
    {
        public AzureAnalyticsData()
        {
            EventArgs = new Dictionary<string, string>();
        }

        /// <summary>
        /// A null dictionary becomes an empty one, so properties can be added at once.
        /// </summary>
        public AzureAnalyticsData(string eventType, Dictionary<string, string> eventArgs)
        {
            EventType = eventType;
            EventArgs = eventArgs ?? new Dictionary<string, string>();
        }

        public string EventType { get; set; }
        public Dictionary<string, string> EventArgs { get; set; }
    }
}
