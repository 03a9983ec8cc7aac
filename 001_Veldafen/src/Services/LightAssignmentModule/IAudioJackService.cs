/*
 * Declares one synchronous boolean check of the audio jack for a plugged-in LAM.
 */
namespace Veldafen.Services.LightAssignmentModule
{
    public interface IAudioJackService
    {
        bool IsLamPluggedIn();
    }
}
