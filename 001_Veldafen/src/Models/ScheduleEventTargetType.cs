/*
 * What a schedule event acts on: a group or a theme, implicitly valued 0 and 1.
 */
namespace Veldafen.Models
{
    public enum ScheduleEventTargetType
    {
        Group,
        Theme
    }
}
