namespace Veldafen.Models
{
    /// <summary>
    /// When a schedule event occurs: its type and its time ("HH:mm") or sunrise/sunset offset
    /// ("+hh:mm" / "-hh:mm"), handed back under the "eventOccurence" navigation key.
    /// </summary>
    public class EventOccurenceType
    {
        public ScheduleEventType EventType { get; set; }
        public string TimeOrOffset { get; set; }
    }
}
