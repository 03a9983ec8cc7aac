/*
 * Gathers the command strings for the controller API in one static class, so callers use a named
 * field instead of a literal. The commands cover groups, colors, test lighting, themes, lights,
 * schedules, firmware, checksums, chassis status and time. These are const fields, so each value
 * is copied into every caller at compile time. Changing a value therefore means rebuilding all
 * code that uses it.
 */
namespace Veldafen.Services.Constants;

public static class ApiCommands
{
	public const string GET_NAME = "ControllerName";
	public const string GET_GROUP_LIST = "GroupListGet";
	public const string ILLUMINATE_GROUP = "IlluminateGroup";
	public const string ADD_GROUP = "GroupListAdd";
	public const string EDIT_GROUP = "GroupListEdit";
	public const string DELETE_GROUP = "GroupListDelete";
	public const string RENAME_GROUP = "GroupListRename";
	public const string GET_COLOR_LIST = "ColorListGet";
	/// <summary>
	/// Field names do not always mirror their values: this one is "ColorListSet", and
	/// GET_THEME_GROUPS above is "ThemeGet". To trace a command string, search by its value rather
	/// than by the field name.
	/// </summary>
	public const string ADD_OR_EDIT_COLOR = "ColorListSet";
	public const string DELETE_COLOR = "ColorListDelete";
	public const string TEST_GROUP_WITH_COLOR = "TestGroupSet";
	public const string CLEAR_TEST_GROUP_WITH_COLOR = "TestGroupClear";
	public const string GET_THEME_LIST = "ThemeListGet";
	public const string ADD_THEME = "ThemeListAdd";
	public const string RENAME_THEME = "ThemeListRename";
	public const string DELETE_THEME = "ThemeListDelete";
	public const string EDIT_THEME = "ThemeListEdit";
	public const string CLEAR_THEMES = "ThemeListClear";
	public const string CLEAR_A_THEME = "ThemeClear";
	public const string TURN_THEME_ON_OR_OFF = "IlluminateTheme";
	public const string GET_THEME_GROUPS = "ThemeGet";
	public const string TURN_OFF_ALL_LIGHTS = "ExtinguishAll";
	public const string ILLUMINATE_ALL_LIGHTS = "IlluminateAll";
	public const string SET_THEME_GROUPS = "ThemeSet";
	public const string REORDER_THEME_LIST = "ThemeListReorder";
	public const string REORDER_GROUP_LIST = "GroupListReorder";
	public const string FLASH_LIGHTS_FOR_ASSIGNMENT = "FlashLights";
	public const string ASSIGN_LIGHT_TO_GROUP = "AssignLight";
	
	/// <summary>
	/// The schedule commands put the verb first ("GetSchedule"), while the group, color and theme
	/// commands above put the list name first ("GroupListGet").
	/// </summary>
	public const string GET_SCHEDULE = "GetSchedule";
	public const string ADD_OR_EDIT_SCHEDULE = "SetSchedule";
	public const string CLEAR_SCHEDULE = "ClearSchedule";
	public const string GET_SCHEDULE_LIST = "GetScheduleList";
		
	public const string GET_FIRMWARE_VERSIONS = "GetFwVersions";
	public const string START_FIRMWARE_UPDATE = "StartFwUpdate";
	
	public const string GET_ALL_CHECKSUMS = "GetAllChecksums";
	public const string GET_THEME_CHECKSUMS = "GetThemeChecksums";
	public const string GET_SCHEDULE_CHECKSUMS = "GetScheduleChecksums";
	public const string GET_CHASSIS_STATUS = "GetChassisStatus";

	public const string GET_TIME_DATE = "GetTimeDate";
}
