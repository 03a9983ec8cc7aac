/*
 * Serializable reply shapes made only of fields and implementing IChecksums. One holds a Status
 * and a single ushort checksum per list kind; the other two hold a Status and an array of
 * checksums.
 */
namespace Veldafen.Site.Sync.Checksums
{
    [System.Serializable]
    public class GetAllChecksums : IChecksums
    {
        public uint Status;

        public ushort GroupList;

        public ushort ColorList;

        public ushort ColorWheelList;

        public ushort Themes;

        public ushort Schedules;
    }

    [System.Serializable]
    public class GetScheduleChecksums : IChecksums
    {
        public uint Status;

        public ushort[] Checksums;
    }

    [System.Serializable]
    public class GetThemeChecksums : IChecksums
    {
        public byte Status;

        public ushort[] Checksums;
    }
}
