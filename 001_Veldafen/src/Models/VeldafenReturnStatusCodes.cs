/*
 * Numeric status codes for controller commands. The values are explicit and sparse, grouped so
 * that 101 to 103 cover JSON input, 151 covers color range, and 201 to 252 cover item, group,
 * schedule and theme errors.
 */
namespace Veldafen.Models
{
    public enum VeldafenReturnStatusCodes
    {
        OK = 0,  // Command successful
        CommandNotFound = 1,
        BadJSONFormat = 101,
        JSONItemIsNotAnInteger = 102,
        JSONNotInteger = 103,
        ColorValueOutOfRange = 151,
        ItemNotFound = 201,
        DuplicateItem = 202,
        TableFull = 203,
        TooManyNames = 204,
        DuplicateGroupNumber = 205,
        IllegalName = 206,
        ItemDoesNotExist = 241,
        BadGroupNumber = 242,
        BadScheduleNumber = 243,
        BadScheduleData = 244,
        BadThemeIndex = 251,
        ThemeChangesRestrictedByController = 252,
        NoStatusCode = 9999 // No status code was given.
    }
}
