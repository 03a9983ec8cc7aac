/*
 * Reports the app version and platform, and keeps a flag for whether the workaround page has been
 * shown.
 */
namespace Veldafen.Services
{
    public interface IDeviceInfoService
    {
        string GetVersionString();
        bool IsIos();
        bool HasWorkaroundPageBeenShown { get; set; }
    }
}
