/*
 * Reports a caught exception to a diagnostics service.
 */
using System;

namespace Veldafen.Services.Analytics
{
    public interface IDiagnosticsWrapper
    {
        void TrackInDiagnostics(Exception ex);
    }
}
