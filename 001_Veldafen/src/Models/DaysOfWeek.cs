/*
 * Days of the week numbered from Sunday as 0 to Saturday as 6, the same numbering as
 * System.DayOfWeek.
 */
namespace Veldafen.Models
{
    public enum DaysOfWeek
    {
        Sunday = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 3,
        Thursday = 4,
        Friday = 5,
        Saturday = 6,
    }
}
