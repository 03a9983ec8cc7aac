/*
 * Holds "0" as the color id for a group that has no color.
 */
namespace Veldafen.Services.Constants;

public static class VeldafenGroupConstants
{
	public const string COLOR_ID_FOR_GROUP_WITH_NO_COLOR = "0";
}
