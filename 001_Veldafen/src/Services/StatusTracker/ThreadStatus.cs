/*
 * Gives ThreadSafeStatusTracker's two status constants shorter names, and the compiler copies
 * their values into each caller.
 */
namespace Veldafen.Services.StatusTracker
{
    /// <summary>
    /// States passed to ThreadSafeStatusTracker.UpdateStatusToBe.
    /// </summary>
    public static class ThreadStatus
    {
        public const int Started = ThreadSafeStatusTracker.IN_PROGRESS;
        public const int Stopped = ThreadSafeStatusTracker.NOT_IN_PROGRESS;
    }
}
