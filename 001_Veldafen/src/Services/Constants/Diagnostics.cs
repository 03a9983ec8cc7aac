/*
 * Holds the two error texts for a controller reply that is missing or empty.
 */
namespace Veldafen.Services.Constants;

public static class Diagnostics
{
	public const string NO_CONTENT_IN_RESPONSE_ERROR = "No content in responseMessage received from controller";
	public const string NO_RESPONSE_ERROR = "No responseMessage received from controller";
}
