/*
 * Atomic flag: IsInProgress claims it and reports whether it was already claimed, and
 * UpdateStatusToBe releases or sets it.
 */
using System.Threading;

namespace Veldafen.Services.StatusTracker
{
    public class ThreadSafeStatusTracker
    {
        public const int NOT_IN_PROGRESS = 0;
        public const int IN_PROGRESS = 1;

        private int _currentStatus;

        public bool IsInProgress()
        {
            // The first caller gets false and holds the flag until it is reset.
            return IN_PROGRESS == Interlocked.Exchange(ref _currentStatus, IN_PROGRESS);
        }

        public void UpdateStatusToBe(int progressState)
        {
            Interlocked.Exchange(ref _currentStatus, progressState);
        }
    }
}
