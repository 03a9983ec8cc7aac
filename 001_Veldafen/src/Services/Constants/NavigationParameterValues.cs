/*
 * Holds the string values, not the keys, that are passed during navigation to say what the user is
 * doing. Examples are creating or editing a group, theme or schedule event, or picking a color for
 * a given case.
 */
namespace Veldafen.Services.Constants;

public static class NavigationParameterValues
{
	public const string CREATING_NEW_GROUP = "creatingNewGroup";
	public const string EDIT_EXISTING_GROUP = "editExistingGroup";
	public const string SELECTING_COLOR_FOR_NEW_GROUP = "selectingColorForNewGroup";
	public const string SELECTING_COLOR_FOR_EXISTING_GROUP = "selectingColorForExistingGroup";
	public const string SELECTING_COLOR_FOR_EXISTING_GROUP_IN_THEME = "selectingColorForExistingGroupInTheme";
	public const string SELECTING_COLOR_FOR_UNNAMED_GROUP_IN_THEME = "selectingColorForUnnamedGroupInTheme";
	public const string USER_SELECTED_GROUPS_FOR_THEME = "userSelectedGroupsForTheme";
	public const string CREATING_NEW_SCHEDULE_EVENT = "creatingNewScheduleEvent";
	public const string EDIT_EXISTING_SCHEDULE_EVENT = "editExistingScheduleEvent";
	public const string CREATE_NEW_THEME_FROM_GROUPS = "createNewThemeFromGroups";
	/// <summary>
	/// Its value ends in "Events" (plural), unlike the field name.
	/// </summary>
	public const string SELECT_COLOR_FOR_ALL_LIGHTS_EVENT = "selectColorForAllLightsEvents";
	public const string COPY_THEME = "copyTheme";
	public const string CANCELLED_SSO_LOGIN = "cancelledSsoLogin";
}
