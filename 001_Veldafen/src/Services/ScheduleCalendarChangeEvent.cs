/*
 * Prism event that delivers a VeldafenSchedule payload to subscribers.
 */
using Veldafen.Models;
using Prism.Events;

namespace Veldafen.Services
{
    public class ScheduleCalendarChangeEvent : PubSubEvent<VeldafenSchedule>
    {
        public ScheduleCalendarChangeEvent()
        {
        }
    }
}
