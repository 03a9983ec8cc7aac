using System;
using Microsoft.AppCenter.Crashes;

namespace Veldafen.Services.Analytics
{
    /// <summary>
    /// Records handled exceptions with App Center's crash reporting.
    /// </summary>
    public class DiagnosticsWrapper : IDiagnosticsWrapper
    {
        public void TrackInDiagnostics(Exception ex)
        {
            Crashes.TrackError(ex);
        }
    }
}
