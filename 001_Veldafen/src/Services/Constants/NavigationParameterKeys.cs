/*
 * Collects the string keys under which values are passed between pages during navigation, covering
 * controllers, groups, colors, themes, schedules and sites. A sender and a receiver must use the
 * same key for a value to be found, so reuse these fields rather than retyping the strings. The
 * values mix camelCase and PascalCase, and several differ from their field names.
 */
namespace Veldafen.Services.Constants;

public static class NavigationParameterKeys
{
	public const string AWS_CONTROLLER_SERIAL_NUMBER_KEY = "awsControllerSerialNumber";
	public const string COLOR_EDITED_KEY = "colorEditedKey";
	public const string CONTROLLER_PARAMETER_KEY = "controller";
	public const string CONTROLLERS_WITH_S3_OBJECTS_KEY = "controllersWithS3Objects";
	public const string GROUP_EDITED_PARAMETER_KEY = "groupEditedParameter";
	public const string GROUP_INDEX_PARAMETER_KEY = "groupIndex";
	/// <summary>
	/// Its value "GroupList" equals ChecksumTypes.GROUP_LIST, but the two are separate constants,
	/// so changing one does not change the other.
	/// </summary>
	public const string GROUP_LIST = "GroupList";
	public const string HIGHLIGHTED_GROUPS = "HighlightedGroups";
	public const string GROUP_PARAMETER_KEY = "group";
	public const string GROUPS_SELECTED_FROM_GROUPS_PAGE_PARAMETER_KEY = "groupsSelectedFromGroupsPage";
	public const string GROUPS_SELECTED_PARAMETER_KEY = "groupsSelected";
	public const string NAVIGATED_FROM_PAGE_KEY = "navigatedFromPage";
	public const string REMOVE_GROUP_KEY = "removeGroup";
	public const string SCHEDULE_PARAMETER_KEY = "schedule";
	public const string SCHEDULE_EVENT_PARAMETER_KEY = "scheduleEvent";
	public const string SELECTED_VELDAFEN_COLOR_KEY = "selectedVeldafenColor";
	public const string SHOULD_REFRESH_CLOUD_CONTROLLERS_KEY = "shouldRefreshCloudControllers";
	public const string THEME_INDEX_PARAMETER_KEY = "themeIndex";
	public const string THEME_PARAMETER_KEY = "theme";
	public const string USER_INTENTION_KEY = "userIntent";
	public const string NAVIGATING_FROM_SCHEDULE_EVENT = "NavigatingFromScheduleEvent";
	/// <summary>
	/// Its value is "SaveScheduleEvent", which is not a form of the field name.
	/// </summary>
	public const string ACTIVELY_EDITING_SCHEDULE_EVENT = "SaveScheduleEvent";
	public const string EVENT_OCCURRENCE_PARAMETER_KEY = "eventOccurence";
	public const string UPDATE_SCHEDULE_EVENT_DIRECTLY = "UpdateScheduleEventDirectly";
	public const string SITE_TO_EDIT = "siteToEdit";
	public const string SITEVM_TO_EDIT = "siteVMToEdit";
	public const string DESTINATION_PAGE = "destinationPage";
	public const string HIGHLIGHT_NEW_SHARED_SITE_GUID = "HighlightNewSharedSiteGuid";
}
