/*
 * Holds the keys for dialog parameters; unlike the other key classes, these values contain spaces.
 */
namespace Veldafen.Services.Constants;

public static class DialogParameterKeys
{
	public const string LEAVE_WITHOUT_SAVING = "Leave Without Saving";
	public const string CHANGE_SITE = "Change Site";
	public const string VERIFY_CONTROLLER = "Verify Controller";
}
