/*
 * Holds the string names of four dialogs: unsaved changes, site change, controller readiness and
 * side menu.
 */
namespace Veldafen.Services.Constants;

public static class DialogNames
{
	public const string UNSAVED_CHANGES = "UnsavedChangesDialog";
	public const string CHANGE_SITE = "ChangeSiteDialog";
	public const string IS_CONTROLLER_READY = "IsControllerReadyDialog";
	public const string SIDE_MENU = "SideMenuDialog";
}
