/*
 * Declares two parameterless boolean checks for which mode the app runs in.
 */
namespace Veldafen.Services.Data.AuthenticationData
{
    public interface IAuthenticationData
    {
        bool IsVeldafenAppInCloudMode();
        bool IsVeldafenAppInWifiMode();
    }
}
