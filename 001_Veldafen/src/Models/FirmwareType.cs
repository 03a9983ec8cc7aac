/*
 * Firmware entries numbered 0 to 7; LastEntry equals the count of the seven values before it.
 */
namespace Veldafen.Models
{
    public enum FirmwareType
    {
        IsFirmwareUpdateInProgress = 0,
        Facepack = 1,
        Wifi = 2,
        Chipset = 3,
        Chassis = 4,
        MonochromeFixture = 5,
        ColorFixture = 6,
        LastEntry = 7
    }
}
