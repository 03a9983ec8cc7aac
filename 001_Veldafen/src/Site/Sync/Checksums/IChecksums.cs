namespace Veldafen.Site.Sync.Checksums
{
    /// <summary>
    /// Marks the checksum replies of the controllers.
    /// </summary>
    public interface IChecksums
    {
    }
}
