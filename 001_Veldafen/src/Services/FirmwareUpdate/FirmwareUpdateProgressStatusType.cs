namespace Veldafen.Services.FirmwareUpdate
{
    /// <summary>
    /// Values match ThreadSafeStatusTracker's NOT_IN_PROGRESS and IN_PROGRESS.
    /// </summary>
    public enum FirmwareUpdateProgressStatusType
    {
        Stopped = 0,
        InProgress = 1
    }
}
