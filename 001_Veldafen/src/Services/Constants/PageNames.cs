/*
 * Defines the string names of the app's pages in one place, covering controllers, groups, colors,
 * themes, schedules, firmware, login, sites and support videos. Many pages appear twice: once as a
 * plain entry and once as a NEW_ entry whose value carries a "New" prefix. Code must pick the name
 * from the page set it means to show. These are const fields, so their values are inlined into
 * callers at compile time.
 */
namespace Veldafen.Services.Constants;

public static class PageNames
{
	/// <summary>
	/// The value "iOS18Workaround" has no "Page" suffix, unlike most values here.
	/// </summary>
	public const string IOS18_WORKAROUND_PAGE_NAME = "iOS18Workaround";

	public const string CONTROLLERS_PAGE_NAME = "ControllersPage";
	/// <summary>
	/// The field name has no NEW_ prefix, but its value is "NewControllerListPage".
	/// </summary>
	public const string CONTROLLER_LIST_PAGE_NAME = "NewControllerListPage";

	public const string GROUPS_PAGE_NAME = "GroupsPage";
	/// <summary>
	/// NEW_GROUPS_PAGE and ADD_GROUPS omit the _NAME suffix, yet their values still name pages:
	/// "NewGroupsPage" and "AddGroupsPage".
	/// </summary>
	public const string NEW_GROUPS_PAGE = "NewGroupsPage";
	public const string ADD_GROUPS = "AddGroupsPage";
	/// <summary>
	/// Although it sits among the group pages, its value names a schedule event page; the other
	/// schedule pages come further down.
	/// </summary>
	public const string ADD_EDIT_SCHEDULE_EVENT_OCCURS_AT_PAGE_NAME = "AddEditScheduleEventOccursAtPage";

	public const string NEW_ADD_GROUPS = "NewAddGroupsPage";

	/// <summary>
	/// The field says WIFI, but the value is "AddControllerPage", with no such word.
	/// </summary>
	public const string ADD_WIFI_CONTROLLER_PAGE_NAME = "AddControllerPage";

	public const string MAIN_PAGE_NAME = "MainPage";
	public const string VELDAFEN_TABBED_PAGE_NAME = "VeldafenTabbedPage";
	public const string NEW_VELDAFEN_TABBED_PAGE_NAME = "NewVeldafenTabbedPage";

	public const string CONTROLLER_DETAIL_PAGE_NAME = "ControllerDetailPage";
	public const string CONTROLLER_LIST_DETAIL_PAGE_NAME = "ControllerListDetailPage";
	public const string GROUP_DETAILS_PAGE_NAME = "GroupDetailsPage";
	public const string NEW_GROUP_DETAILS_PAGE_NAME = "NewGroupDetailsPage";
	public const string COLORS_PAGE_NAME = "ColorsPage";
	public const string SELECT_COLOR_PAGE_NAME = "SelectColorPage";
	public const string NEW_SELECT_COLOR_PAGE_NAME = "NewSelectColorPage";
	public const string COLOR_DETAILS_PAGE_NAME = "ColorDetailsPage";
	public const string NEW_COLOR_DETAILS_PAGE_NAME = "NewColorDetailsPage";
	public const string THEMES_PAGE_NAME = "ThemesPage";
	public const string NEW_THEMES_PAGE_NAME = "NewThemesPage";
	public const string THEME_DETAILS_PAGE_NAME = "ThemeDetailsPage";
	public const string NEW_THEME_DETAILS_PAGE_NAME = "NewThemeDetailsPage";
	public const string SELECT_GROUPS_FOR_THEME_PAGE_NAME = "SelectGroupsForThemePage";
	public const string NEW_SELECT_GROUPS_FOR_THEME_PAGE_NAME = "NewSelectGroupsForThemePage";
	public const string ASSIGN_LIGHTS_PAGE_NAME = "AssignLightsPage";
	public const string NEW_ASSIGN_LIGHTS_PAGE_NAME = "NewAssignLightsPage";
	public const string SETTINGS_PAGE_NAME = "SettingsPage";

	public const string SCHEDULES_PAGE_NAME = "SchedulesPage";
	public const string WHATS_NEW_PAGE_NAME = "WhatsNewPage";
	public const string SCHEDULE_DETAILS_PAGE_NAME = "ScheduleDetailsPage";
	public const string NEW_SCHEDULE_DETAILS_PAGE_NAME = "NewScheduleDetailsPage";
	public const string ADD_EDIT_SCHEDULE_EVENT_PAGE_NAME = "AddEditScheduleEventPage";
	public const string NEW_ADD_EDIT_SCHEDULE_EVENT_PAGE_NAME = "NewAddEditScheduleEventPage";
	public const string SELECT_GROUP_FOR_SCHEDULE_EVENT_PAGE_NAME = "SelectGroupForScheduleEventPage";
	public const string NEW_SELECT_GROUP_FOR_SCHEDULE_EVENT_PAGE_NAME = "NewSelectGroupForScheduleEventPage";
	public const string SELECT_THEME_FOR_SCHEDULE_EVENT_PAGE_NAME = "SelectThemeForScheduleEventPage";
	public const string NEW_SELECT_THEME_FOR_SCHEDULE_EVENT_PAGE_NAME = "NewSelectThemeForScheduleEventPage";
	public const string SCHEDULE_CALENDAR_PAGE_NAME = "ScheduleCalendarPage";
	public const string NEW_SCHEDULE_CALENDAR_PAGE_NAME = "NewScheduleCalendarPage";
	public const string FIRMWARE_UPDATE_PAGE_NAME = "FirmwareUpdatePage";
	public const string CHASSIS_STATUS_PAGE_NAME = "ChassisStatusPage";
	public const string NEW_CHASSIS_STATUS_PAGE_NAME = "NewChassisStatusPage";
	/// <summary>
	/// This pair also lacks the _NAME suffix; both values end in "GroupsPage".
	/// </summary>
	public const string SELECT_COLOR_FIXTURE_GROUPS = "SelectColorFixtureGroupsPage";
	public const string NEW_SELECT_COLOR_FIXTURE_GROUPS = "NewSelectColorFixtureGroupsPage";
	/// <summary>
	/// These two pages have only a NEW_ entry and no plain counterpart;
	/// NEW_CONTROLLER_VERIFIED_PAGE below is the same.
	/// </summary>
	public const string NEW_LIGHTING_EFFECTS_OPTIONS_PAGE = "NewLightingEffectsOptionsPage";
	public const string NEW_FLYOUT_PAGE = "NewFlyoutPage";
	public const string LOGIN_PAGE_NAME = "LoginPage";
	public const string NEW_LOGIN_PAGE_NAME = "NewLoginPage";
	public const string ADD_AWS_CONTROLLER_PAGE_NAME = "AddAwsControllerPage";
	public const string NEW_ADD_AWS_CONTROLLER_PAGE_NAME = "NewAddAwsControllerPage";
	public const string VERIFY_AWS_CONTROLLER_PAGE_NAME = "VerifyAwsControllerPage";
	public const string NEW_VERIFY_AWS_CONTROLLER_PAGE_NAME = "NewVerifyAwsControllerPage";
	public const string NEW_CONTROLLER_VERIFIED_PAGE = "NewControllerVerifiedPage";
	public const string ADD_CONTROLLER_TO_SITE_PAGE_NAME = "AddControllerToSitePage";
	public const string NEW_ADD_CONTROLLER_TO_SITE_PAGE_NAME = "NewAddControllerToSitePage";
	/// <summary>
	/// The next entry's value is "NewEditSiteDetailsPage". The plain edit entry below is
	/// "EditSiteDetailsPage", not "EditSitePage".
	/// </summary>
	public const string ADD_SITE_DETAILS_PAGE_NAME = "AddSiteDetailsPage";
	public const string NEW_EDIT_SITE_DETAILS_PAGE_NAME = "NewEditSiteDetailsPage";
	public const string ADD_NEW_SITE_PAGE_NAME = "AddNewSitePage";
	public const string EDIT_SITE_PAGE_NAME = "EditSiteDetailsPage";
	public const string SITES_PAGE_NAME = "SitesPage";
	public const string SHARE_SITE_PAGE_NAME = "ShareSitePage";
	public const string NEW_SHARE_SITE_PAGE_NAME = "NewShareSitePage";
	public const string HANDLE_SITE_SHARE_PAGE_NAME = "HandleSiteSharePage";
	public const string NEW_HANDLE_SITE_SHARE_PAGE_NAME = "NewHandleSiteSharePage";
	public const string SITE_SHARED_VERIFIED_PAGE_NAME = "SiteSharedVerifiedPage";
	/// <summary>
	/// This field lacks NEW_ while its value is "NewSitesListPage". MY_SITES and VIDEOS_LIST_PAGE
	/// also break the pattern, with the values "MySites" and "SupportVideosPage".
	/// </summary>
	public const string SITES_LIST_PAGE = "NewSitesListPage";
	public const string MY_SITES = "MySites";
	public const string VIDEOS_LIST_PAGE = "SupportVideosPage";


}
