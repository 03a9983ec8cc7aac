namespace Veldafen.Models
{
    /// <summary>
    /// The group-list checksum of a GetAllChecksums reply, read as text (null when missing).
    /// </summary>
    public class ChecksumData
    {
        public string GroupList { get; set; }
    }
}
