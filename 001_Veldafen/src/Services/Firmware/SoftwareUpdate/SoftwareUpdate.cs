/*
 * Declares twelve interface and class pairs, where each class implements the interface with the
 * same name plus a leading I. None of the interfaces declares a member, so code that resolves one
 * of them can use only what every object offers. The pairs hold no state and make no calls to one
 * another.
 */
namespace Veldafen.Services.Firmware.SoftwareUpdate
{
    // Registered in App; nothing resolves or calls them yet.
    public interface ISoftwarePackageManager
    {
    }

    /// <summary>
    /// This class has no constructor, so it gets the public parameterless default, and a container
    /// can build it without any arguments; the same holds for each class below.
    /// </summary>
    public class SoftwarePackageManager : ISoftwarePackageManager
    {
    }

    public interface IFirmwarePackageValidationService
    {
    }

    public class FirmwarePackageValidationService : IFirmwarePackageValidationService
    {
    }

    public interface IFirmwarePackageStorageService
    {
    }

    public class FirmwarePackageStorageService : IFirmwarePackageStorageService
    {
    }

    public interface IFirmwarePackageHandlerFactory
    {
    }

    public class FirmwarePackageHandlerFactory : IFirmwarePackageHandlerFactory
    {
    }

    public interface ISoftwareUpdatePackagingService
    {
    }

    public class SoftwareUpdatePackagingService : ISoftwareUpdatePackagingService
    {
    }

    public interface ISoftwareUpdateCommunication
    {
    }

    public class SoftwareUpdateCommunication : ISoftwareUpdateCommunication
    {
    }

    public interface ISoftwareUpdateService
    {
    }

    public class SoftwareUpdateService : ISoftwareUpdateService
    {
    }

    public interface IFirmwareUpdatePanel
    {
    }

    public class FirmwareUpdatePanel : IFirmwareUpdatePanel
    {
    }

    public interface IFirmwareUpdateGateway
    {
    }

    public class FirmwareUpdateGateway : IFirmwareUpdateGateway
    {
    }

    public interface IFirmwareUpdateTerminal
    {
    }

    public class FirmwareUpdateTerminal : IFirmwareUpdateTerminal
    {
    }

    public interface IFirmwareWiFiModuleCommunication
    {
    }

    public class FirmwareWiFiModuleCommunication : IFirmwareWiFiModuleCommunication
    {
    }

    public interface ICurrentFirmwareDownloadService
    {
    }

    public class CurrentFirmwareDownloadService : ICurrentFirmwareDownloadService
    {
    }
}
