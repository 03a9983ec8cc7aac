/*
 * Declares an async fixture serial number read, plus synchronous calls to cancel that listening
 * and to pause recording.
 */
using System.Threading.Tasks;

namespace Veldafen.Services.LightAssignmentModule
{
    public interface ILAMService
    {
        Task<string> GetFixtureSerialNumber();

        void CancelListeningForFixtureSerialNumber();

        void PauseRecordingAndVibrateDevice();
    }
}
