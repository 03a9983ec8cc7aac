/*
 * How a schedule event is timed; numbering starts at 1, so Sunset is 3 and
 * default(ScheduleEventType), which is 0, matches no member.
 */
namespace Veldafen.Models
{
    public enum ScheduleEventType
    {
        Time = 1,
        Sunrise,
        Sunset
    }
}
