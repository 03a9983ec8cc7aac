namespace Veldafen.Models
{
    /// <summary>
    /// Outcome of the update of one firmware type across all controllers.
    /// </summary>
    public class FirmwareUpdateResults
    {
        public FirmwareType FirmwareTypeUpdated { get; set; }
        public bool UpdateSucceeded { get; set; }
    }
}
