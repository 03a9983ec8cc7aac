/*
 * Enumerates sync states; LastEntry comes after the others, so its value equals their count, six.
 */
namespace Veldafen.Site.Sync
{
    public enum SyncStatus
    {
        AllInSync,
        ColorsInSync,
        ColorWheelsInSync,
        GroupsInSync,
        ThemesInSync,
        SchedulesInSync,
        LastEntry
    }
}
