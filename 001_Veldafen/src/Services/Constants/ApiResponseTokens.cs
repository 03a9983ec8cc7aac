/*
 * Holds the key strings for fields in controller replies: name, connection type and RSSI, a
 * color-list checksum, and the time with sunrise and sunset.
 */
namespace Veldafen.Services.Constants;

public static class ApiResponseTokens
{
	public const string GET_NAME_CONTROLLER_NAME = "Controller";
	public const string GET_NAME_CONNECTION_TYPE = "ConnType";
	public const string GET_NAME_RSSI = "RSSI";
	public const string GET_ALL_CHECKSUMS_COLOR_LIST = "ColorList";
	
	public const string GET_TIME_DATE_CONTROLLER_TIME = "Time";
	public const string GET_TIME_DATE_SUNRISE = "Sunrise";
	public const string GET_TIME_DATE_SUNSET = "Sunset";
}
