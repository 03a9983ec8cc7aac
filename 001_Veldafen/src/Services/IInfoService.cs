/*
 * Read-only package, app version, screen size, platform, OS version and device identity values for
 * the running device.
 */
namespace Veldafen.Services
{
    public interface IInfoService
    {
        string PackageName { get; }
        string AppVersionName { get; }
        double DeviceScreenWidth { get; }
        double DeviceScreenHeight { get; }
        string DevicePlatform { get; }
        string OSVersion { get; }
        string DeviceId { get; }
        string DeviceModel { get; }
    }
}
