/*
 * Exposes localized user-interface text as named static fields, each copied from a property of the
 * generated AppResources class, so callers use one fixed set of names instead of resource keys.
 * Five fields pass a resource text through string.Format to insert a limit or a contact address,
 * and one keeps only the first character of a resource. Every value is computed once by the static
 * initializer and then held as a plain string. Each field therefore reflects the resource culture
 * in effect at that moment, and later culture changes do not alter it.
 */
using Veldafen.Views.Resources.Languages;
using static Veldafen.Views.Resources.Languages.AppResources;

namespace Veldafen.Services.Constants
{
    /// <summary>
    /// The class has no methods. Each field initializer runs once, in textual order, at or before
    /// the first access to a field. If any initializer throws, the type fails with
    /// TypeInitializationException, and every later access to any field throws again. One broken
    /// resource therefore takes down every string in this class.
    /// </summary>
    public static class AppStrings
    {
		public static readonly string CHOOSE_PHOTO_TEXT = ChoosePhoto_Text;
		/// <summary>
		/// Qualified with AppResources because an unqualified DELETE_PHOTO_TEXT here would bind to
		/// this field itself, which is still null while its own initializer runs.
		/// </summary>
		public static readonly string DELETE_PHOTO_TEXT = AppResources.DELETE_PHOTO_TEXT;
        public static readonly string PHOTO_SELECTION_ACTION_SHEET_TITLE = PhotoSelectionActionSheet_Title;
		/// <summary>
		/// The field name differs from the resource name: THEMES reads a Generic_ resource rather
		/// than an AppStrings_ one. Editing that resource changes every field here that reads it.
		/// </summary>
		public static readonly string THEMES = Generic_ThemesTitle_Text;
		public static readonly string DELETE_SCHEDULE_EVENT_CONFIRMATION_TITLE = AppStrings_DELETE_SCHEDULE_EVENT_CONFIRMATION_TITLE;
		public static readonly string DELETE_SCHEDULE_EVENT_CONFIRMATION_TITLE_QUESTION = AppStrings_DELETE_SCHEDULE_EVENT_CONFIRMATION_TITLE_QUESTION;
		public static readonly string ASSIGN_LIGHTS_LAM_REQUIRED_MESSAGE = AppStrings_ASSIGN_LIGHTS_LAM_REQUIRED_MESSAGE;
		/// <summary>
		/// The group limit of 250 is a literal here rather than a constant. The resource text must
		/// carry a {0} placeholder to receive it; a text such as "Up to {0} groups" becomes "Up to
		/// 250 groups". A placeholder index above {0} would throw FormatException while the type
		/// initializes.
		/// </summary>
		public static readonly string GROUP_LIMIT_DIALOG_MESSAGE = string.Format(AppStrings_Group_Limit_Dialog_Message, 250);
		public static readonly string GROUP_HAS_INVALID_CHARACTERS_ERROR_MESSAGE = AppStrings_GROUP_HAS_INVALID_CHARACTERS_ERROR_MESSAGE;
		public static readonly string ALL_LIGHTS = AppStrings_ALL_LIGHTS;
		public static readonly string OVERLAPPING_EXCLUSIVE_PROGRAMS_TITLE = AppStrings_OVERLAPPING_EXCLUSIVE_PROGRAMS_TITLE;
		public static readonly string COLOR_DETAILS_SAVE_ERROR_MESSAGE = AppStrings_COLOR_DETAILS_SAVE_ERROR_MESSAGE;
		public static readonly string OVERLAPPING_EXCLUSIVE_PROGRAMS_MESSAGE_BASE = AppStrings_OVERLAPPING_EXCLUSIVE_PROGRAMS_MESSAGE_BASE;
		public static readonly string FIRMWARE_WIFI_TYPE_TEXT = AppStrings_FIRMWARE_WIFI_TYPE_TEXT;
		public static readonly string THEME_HAS_INVALID_CHARACTERS_ERROR_MESSAGE = AppStrings_THEME_HAS_INVALID_CHARACTERS_ERROR_MESSAGE;
		public static readonly string FIRMWARE_UPDATE_MESSAGE_TEXT = AppStrings_FIRMWARE_UPDATE_MESSAGE_TEXT;
		public static readonly string SAVE_PROGRAM_ERROR_MESSAGE = AppStrings_SAVE_PROGRAM_ERROR_MESSAGE;
		public static readonly string ASSIGN_LIGHTS_MODAL_BUSY_TEXT = AppStrings_ASSIGN_LIGHTS_MODAL_BUSY_TEXT;
		public static readonly string CANNOT_SEND_EMAIL_DIALOG_TITLE = AppStrings_CANNOT_SEND_EMAIL_DIALOG_TITLE;
		public static readonly string THEME_SETTINGS_SORT_BY_LETTER = AppStrings_THEME_SETTINGS_SORT_BY_LETTER;
		public static readonly string IGNORE_BUTTON_TEXT = AppStrings_IGNORE_BUTTON_TEXT;
		public static readonly string TEST_ILLUMINATE_GROUP_BUTTON_TEXT_ON = AppStrings_TEST_ILLUMINATE_GROUP_BUTTON_TEXT_ON;
		public static readonly string COLOR_WHEEL_WARNING_DIALOG_MESSAGE = AppStrings_COLOR_WHEEL_WARNING_DIALOG_MESSAGE;
		public static readonly string UNAUTHORIZED_SSO_LOGIN_MESSAGE = AppStrings_UNAUTHORIZED_SSO_LOGIN_MESSAGE;
		public static readonly string RESTRICTED_THEMES_ERROR_TITLE = AppStrings_RESTRICTED_THEMES_ERROR_TITLE;
		public static readonly string FAILED_TO_VERIFY_AUTH_CODE = AppStrings_FAILED_TO_VERIFY_AUTH_CODE;
		public static readonly string PROGRAMS = AppStrings_PROGRAMS;
		public static readonly string SAVE_CONTROLLER_ERROR_MESSAGE = AppStrings_SAVE_CONTROLLER_ERROR_MESSAGE;
		public static readonly string OPEN_SETTINGS_BUTTON_TEXT = AppStrings_OPEN_SETTINGS_BUTTON_TEXT;
		public static readonly string DELETE_COLOR_CONFIRMATION_MESSAGE = AppStrings_DELETE_COLOR_CONFIRMATION_MESSAGE;
		public static readonly string THEME_HAS_INVALID_NAME_ERROR_MESSAGE = AppStrings_THEME_HAS_INVALID_NAME_ERROR_MESSAGE;
		public static readonly string FIRMWARE_UPDATE_AVAILABLE_TITLE = AppStrings_FIRMWARE_UPDATE_AVAILABLE_TITLE;
		public static readonly string SAVE_THEME_ERROR_MESSAGE = AppStrings_SAVE_THEME_ERROR_MESSAGE;
		public static readonly string DELETE_GROUP_CONFIRMATION_TITLE = AppStrings_DELETE_GROUP_CONFIRMATION_TITLE;
		public static readonly string TEST_ILLUMINATE_GROUP_BUTTON_TEXT_OFF = AppStrings_TEST_ILLUMINATE_GROUP_BUTTON_TEXT_OFF;
		public static readonly string LOADING_TEXT = Generic_Loading_Text;
		public static readonly string THEME_SETTINGS_ACTION_SHEET_TITLE = AppStrings_THEME_SETTINGS_ACTION_SHEET_TITLE;
		public static readonly string SAVE_GROUP_ERROR_TITLE = AppStrings_SAVE_GROUP_ERROR_TITLE;
		public static readonly string FIRMWARE_UPDATE_FAILED_TITLE = AppStrings_FIRMWARE_UPDATE_FAILED_TITLE;
		public static readonly string CONTROLLER_NOTCONNECTED_STATUS = AppStrings_CONTROLLER_NOTCONNECTED_STATUS;
		public static readonly string SELECT = AppStrings_SELECT;
		public static readonly string TIME_OR_OFFSET_LABEL_OFFSET = AppStrings_TIME_OR_OFFSET_LABEL_OFFSET;
		public static readonly string AWS_LOGIN_PAGE_BUSY_TEXT = AppStrings_AWS_LOGIN_PAGE_BUSY_TEXT;
		public static readonly string AWS_LOGIN_FAILED_MESSAGE = AppStrings_AWS_LOGIN_FAILED_MESSAGE;
		public static readonly string SAVING_TEXT = AppStrings_SAVING_TEXT;
		public static readonly string THEME_SETTINGS_SORT_BY_NAME = AppStrings_THEME_SETTINGS_SORT_BY_NAME;
		public static readonly string CONTROLLER_CONNECTED_STATUS = AppStrings_CONTROLLER_CONNECTED_STATUS;
		public static readonly string COPY_THEME_MODAL_TEXT = AppStrings_COPY_THEME_MODAL_TEXT;
		public static readonly string GROUP_SETTINGS_SORT_BY_NAME = AppStrings_GROUP_SETTINGS_SORT_BY_NAME;
		public static readonly string AWS_COMMUNICATION_ERROR_TITLE = AppStrings_AWS_COMMUNICATION_ERROR_TITLE;
		public static readonly string SELECTED_GROUP_NULL_DIALOG_MESSAGE = AppStrings_SELECTED_GROUP_NULL_DIALOG_MESSAGE;
		/// <summary>
		/// Shares Generic_TooManyGroups_Text with TOO_MANY_GROUPS_IN_THEME_DIALOG_TITLE, so editing
		/// that resource changes both dialog titles at once.
		/// </summary>
		public static readonly string GROUP_LIMIT_DIALOG_TITLE = Generic_TooManyGroups_Text;
		public static readonly string GROUP_SETTINGS_SORT_BY_NUMBER = AppStrings_GROUP_SETTINGS_SORT_BY_NUMBER;
		public static readonly string FIRMWARE_UPDATE_BUTTON_TEXT = AppStrings_FIRMWARE_UPDATE_BUTTON_TEXT;
		public static readonly string FIRMWARE_CHIPSET_TYPE_TEXT = AppStrings_FIRMWARE_CHIPSET_TYPE_TEXT;
		public static readonly string NO_GROUP_THEME_ALL_LIGHTS_SELECTED_TITLE = AppStrings_NO_GROUP_THEME_ALL_LIGHTS_SELECTED_TITLE;
		/// <summary>
		/// Reads the same resource as DELETE_THEME_CONFIRMATION_TITLE, so the action sheet entry
		/// and the confirmation title always show identical text.
		/// </summary>
		public static readonly string THEME_SETTINGS_DELETE = Generic_DeleteThemes_Text;
		public static readonly string CLEAR_PROGRAM_DIALOG_MESSAGE = AppStrings_CLEAR_PROGRAM_DIALOG_MESSAGE;
		public static readonly string GROUP_SETTINGS_ACTION_SHEET_TITLE = AppStrings_GROUP_SETTINGS_ACTION_SHEET_TITLE;
		/// <summary>
		/// The edit header reuses the generic event text, while NEW_EVENT_HEADER_TITLE has its own
		/// resource. Rewording one header does not change the other.
		/// </summary>
		public static readonly string EDIT_EVENT_HEADER_TITLE = Generic_Event_Text;
		public static readonly string SITE_SHARED_POP_UP_TITLE = AppStrings_SITE_SHARED_POP_UP_TITLE;
		public static readonly string ASSIGN_LIGHTS_LAM_REQUIRED_TITLE = AppStrings_ASSIGN_LIGHTS_LAM_REQUIRED_TITLE;
		public static readonly string COLORS = Generic_Colors_Text;
		public static readonly string FIRMWARE_CHASSIS_TYPE_TEXT = AppStrings_FIRMWARE_CHASSIS_TYPE_TEXT;
		public static readonly string DELETE_THEME_CONFIRMATION_MESSAGE = AppStrings_DELETE_THEME_CONFIRMATION_MESSAGE;
		public static readonly string TOO_MANY_SCHEDULE_EVENTS_TITLE = AppStrings_TOO_MANY_SCHEDULE_EVENTS_TITLE;
		/// <summary>
		/// The schedule event limit of 50 is set here, not taken from VeldafenConstants. Code that
		/// enforces the limit elsewhere has to agree with this number for the message to be
		/// accurate.
		/// </summary>
		public static readonly string TOO_MANY_SCHEDULE_EVENTS_MESSAGE = string.Format(TOO_MANY_SCHEDULE_EVENTS_TEXT, 50);
		public static readonly string SAVE_MONOCHROME_GROUP_ERROR_MESSAGE = AppStrings_SAVE_MONOCHROME_GROUP_ERROR_MESSAGE;
		/// <summary>
		/// A fixed feedback email address fills the resource text's placeholder. Changing the
		/// address means editing this literal, not the resource. A resource translation without a
		/// placeholder would simply omit the address rather than fail.
		/// </summary>
		public static readonly string CANNOT_SEND_EMAIL_DIALOG_MESSAGE = string.Format(CANNOT_SEND_EMAIL_TEXT, "feedback@company.example");
		public static readonly string RESTRICTED_THEMES_ERROR_MESSAGE_BASE = AppStrings_RESTRICTED_THEMES_ERROR_MESSAGE_BASE;
		public static readonly string DELETE_COLOR_CONFIRMATION_TITLE = AppStrings_DELETE_COLOR_CONFIRMATION_TITLE;
		public static readonly string GROUP_SETTINGS_CREATE_THEME = Generic_CreateTheme_Text;
		public static readonly string UNKNOWN_ERROR_MESSAGE = AppStrings_UNKNOWN_ERROR_MESSAGE;
		public static readonly string SAVE_THEME_ERROR_TITLE = AppStrings_SAVE_THEME_ERROR_TITLE;
		public static readonly string CLEARING_PROGRAM_MESSAGE = AppStrings_CLEARING_PROGRAM_MESSAGE;
		public static readonly string ADD_CONTROLLER_MANUALLY_BUTTON_TEXT = AppStrings_ADD_CONTROLLER_MANUALLY_BUTTON_TEXT;
		public static readonly string OK_BUTTON_TEXT = Generic_OK_Button;
		public static readonly string COLOR_DETAILS_SAVE_ERROR_TITLE = AppStrings_COLOR_DETAILS_SAVE_ERROR_TITLE;
		public static readonly string INVALID_SCHEDULE_EVENT_OFFSET_MESSAGE = AppStrings_INVALID_SCHEDULE_EVENT_OFFSET_MESSAGE;
		/// <summary>
		/// Drawn from a resource keyed to a page name rather than the AppStrings_ prefix. Renaming
		/// or removing that resource makes this initializer fail to compile.
		/// </summary>
		public static readonly string INVALID_SCHEDULE_EVENT_BEFORE_AFTER_MESSAGE = AddEditScheduleEventOccursAtPage_SelectBeforeOrAfterForOffset_Text;
		public static readonly string THEME_LIMIT_DIALOG_TITLE = AppStrings_THEME_LIMIT_DIALOG_TITLE;
		public static readonly string DONT_SHOW_AGAIN_BUTTON_TEXT = AppStrings_DONT_SHOW_AGAIN_BUTTON_TEXT;
		/// <summary>
		/// Both clear-program titles come from ScheduleDetailsPage resources, while
		/// CLEAR_PROGRAM_DIALOG_MESSAGE uses an AppStrings_ resource. Title and message are
		/// maintained under different keys.
		/// </summary>
		public static readonly string CLEAR_PROGRAM_DIALOG_TITLE = ScheduleDetailsPage_ClearProgramDialog_Title;
		public static readonly string CLEAR_PROGRAM_DIALOG_TITLE_QUESTION = ScheduleDetailsPage_ClearProgramDialog_Title_Question;
		public static readonly string SELECT_COLOR_TEXT = AppStrings_SELECT_COLOR_TEXT;
		public static readonly string SITE_SHARED_POP_UP_MESSAGE = AppStrings_SITE_SHARED_POP_UP_MESSAGE;
		/// <summary>
		/// Uses VeldafenConstants.MaxNumberOfGroupsInTheme, so the dialog text follows that constant.
		/// It is read when this class initializes, which relies on that constant already having its
		/// value at that point.
		/// </summary>
		public static readonly string TOO_MANY_GROUPS_IN_THEME_DIALOG_MESSAGE = string.Format(TOO_MANY_GROUPS_IN_THEME_TEXT, VeldafenConstants.MaxNumberOfGroupsInTheme);
		public static readonly string HELP_BUTTON_TEXT = AppStrings_HELP_BUTTON_TEXT;
		public static readonly string UPDATE_NOW_BUTTON_TEXT = AppStrings_UPDATE_NOW_BUTTON_TEXT;
		public static readonly string NO_GROUP_THEME_ALL_LIGHTS_SELECTED_MESSAGE = AppStrings_NO_GROUP_THEME_ALL_LIGHTS_SELECTED_MESSAGE;
		/// <summary>
		/// Qualified with AppResources because the field has the same name as the resource
		/// property, and an unqualified name would read this field's own null value. Unlike the
		/// literal limits used for groups and schedule events, this limit comes from
		/// VeldafenConstants.MaxNumberOfThemes, so the text follows that constant.
		/// </summary>
		public static readonly string THEME_LIMIT_DIALOG_MESSAGE = string.Format(AppResources.THEME_LIMIT_DIALOG_MESSAGE, VeldafenConstants.MaxNumberOfThemes);
		public static readonly string FIRMWARE_UPDATE_FAILED_MESSAGE = AppStrings_FIRMWARE_UPDATE_FAILED_MESSAGE;
		public static readonly string TIME_OR_OFFSET_LABEL_TIME = Generic_Time_Text;
		public static readonly string ASSIGN_LIGHTS_PAGE_TITLE = Generic_AssignLights_Text;
		public static readonly string INVALID_SCHEDULE_EVENT_OFFSET_TITLE = AppStrings_INVALID_SCHEDULE_EVENT_OFFSET_TITLE;
		public static readonly string MICROPHONE_PERMISSION_DIALOG_MESSAGE = AppStrings_MICROPHONE_PERMISSION_DIALOG_MESSAGE;
		/// <summary>
		/// Comes from a ThemeDetailsPage resource. The required-name text shown through this field
		/// matches that page's label key, not a separate AppStrings_ entry.
		/// </summary>
		public static readonly string THEME_NAME_REQUIRED = ThemeDetailsPage_ThemeNameRequiredLabel_Text;
		public static readonly string DELETE_SCHEDULE_EVENT_CONFIRMATION_MESSAGE = AppStrings_DELETE_SCHEDULE_EVENT_CONFIRMATION_MESSAGE;
		public static readonly string THEME_SETTINGS_COPY_THEME = Generic_CopyTheme_Text;
		public static readonly string DELETE_THEME_CONFIRMATION_TITLE = Generic_DeleteThemes_Text;
		public static readonly string DELETE_GROUP_CONFIRMATION_MESSAGE = AppStrings_DELETE_GROUP_CONFIRMATION_MESSAGE;
		public static readonly string FIND_CONTROLLERS_BUTTON_TEXT = AppStrings_FIND_CONTROLLERS_BUTTON_TEXT;
		public static readonly string FIRMWARE_UPDATING_BUTTON_TEXT = AppStrings_FIRMWARE_UPDATING_BUTTON_TEXT;
		public static readonly string DONE_TEXT = AppStrings_DONE_TEXT;
		public static readonly string NO_DAYS_OF_THE_WEEK = AppStrings_NO_DAYS_OF_THE_WEEK;
		/// <summary>
		/// Same resource as GROUP_LIMIT_DIALOG_TITLE. Only the message differs between the two
		/// dialogs: the theme one is formatted with MaxNumberOfGroupsInTheme, the other with the
		/// literal 250.
		/// </summary>
		public static readonly string TOO_MANY_GROUPS_IN_THEME_DIALOG_TITLE = Generic_TooManyGroups_Text;
		public static readonly string AWS_COMMUNICATION_ERROR_MESSAGE = AppStrings_AWS_COMMUNICATION_ERROR_MESSAGE;
		public static readonly string EDIT_THEME_ERROR_TITLE = AppStrings_EDIT_THEME_ERROR_TITLE;
		public static readonly string EVERY_DAY_OF_THE_WEEK = AppStrings_EVERY_DAY_OF_THE_WEEK;
		public static readonly string INVALID_SSO_LOGIN_EXCEPTION_MESSAGE = AppStrings_INVALID_SSO_LOGIN_EXCEPTION_MESSAGE;
		public static readonly string GROUPS = Generic_Groups_Text;
		public static readonly string COLOR_WHEEL_EDIT_DIALOG_TITLE = AppStrings_COLOR_WHEEL_EDIT_DIALOG_TITLE;
		public static readonly string SAVE_PROGRAM_ERROR_TITLE = AppStrings_SAVE_PROGRAM_ERROR_TITLE;
		public static readonly string CREATE_SCHEDULE = AppStrings_CREATE_SCHEDULE;
		public static readonly string SAVING_PROGRAM_MESSAGE = AppStrings_SAVING_PROGRAM_MESSAGE;
		public static readonly string STAND_ALONE_GROUP_PLACEHOLDER_TEXT = AppStrings_STAND_ALONE_GROUP_PLACEHOLDER_TEXT;
		public static readonly string FIRMWARE_UPDATE_PAGE_TITLE = AppStrings_FIRMWARE_UPDATE_PAGE_TITLE;
		public static readonly string CANNOT_ASSIGN_LIGHT_DIALOG_TITLE = AppStrings_CANNOT_ASSIGN_LIGHT_DIALOG_TITLE;
		public static readonly string SAVE_PROGRAM_NO_EVENTS_ERROR_MESSAGE = AppStrings_SAVE_PROGRAM_NO_EVENTS_ERROR_MESSAGE;
		public static readonly string COLOR_WHEEL_WARNING_DIALOG_TITLE = AppStrings_COLOR_WHEEL_WARNING_DIALOG_TITLE;
		public static readonly string FIRMWARE_FACEPACK_TYPE_TEXT = AppStrings_FIRMWARE_FACEPACK_TYPE_TEXT;
		public static readonly string SAVE_CONTROLLER_ERROR_TITLE = AppStrings_SAVE_CONTROLLER_ERROR_TITLE;
		public static readonly string INVALID_CONTROLLER_EXCEPTION_MESSAGE = AppStrings_INVALID_CONTROLLER_EXCEPTION_MESSAGE;
		public static readonly string SAVE_COLOR_GROUP_ERROR_MESSAGE = AppStrings_SAVE_COLOR_GROUP_ERROR_MESSAGE;
		public static readonly string COLOR_WHEEL_EDIT_DIALOG_MESSAGE = AppStrings_COLOR_WHEEL_EDIT_DIALOG_MESSAGE;
		public static readonly string DELETING_TEXT = AppStrings_DELETING_TEXT;
		public static readonly string UNKNOWN_VALUE = AppStrings_UNKNOWN_VALUE;
		public static readonly string MAYBE_LATER_BUTTON_TEXT = AppStrings_MAYBE_LATER_BUTTON_TEXT;
		public static readonly string OPEN_URI_ERROR = AppStrings_OPEN_URI_ERROR;
		public static readonly string NO_COLORS_AVAILABLE = AppStrings_NO_COLORS_AVAILABLE;
		public static readonly string NO_CONTROLLERS_DIALOG_TITLE = AppStrings_NO_CONTROLLERS_DIALOG_TITLE;
		public static readonly string NO_CONTROLLERS_DIALOG_MESSAGE = AppStrings_NO_CONTROLLERS_DIALOG_MESSAGE;
		public static readonly string NULL_DEREFERENCE_MESSAGE = AppStrings_NULL_DEREFERENCE_MESSAGE;
		public static readonly string CANNOT_ASSIGN_LIGHT_DIALOG_MESSAGE = AppStrings_CANNOT_ASSIGN_LIGHT_DIALOG_MESSAGE;
		public static readonly string NEW_EVENT_HEADER_TITLE = AppStrings_NEW_EVENT_HEADER_TITLE;
		public static readonly string NOT_NOW_TEXT = AppStrings_NOT_NOW_TEXT;
		public static readonly string LOADING_THEMES_TEXT = AppStrings_LOADING_THEMES_TEXT;
		public static readonly string FIRMWARE_UPDATE_AVAILABLE_MESSAGE = AppStrings_FIRMWARE_UPDATE_AVAILABLE_MESSAGE;

	    /// <summary>
	    /// Unlike every other field, this one is not readonly, so any assignment replaces the value
	    /// for all readers. Substring(0, 1) keeps the first UTF-16 code unit of the colors text; a
	    /// text such as "Colors" yields "C". An empty resource would throw
	    /// ArgumentOutOfRangeException during type initialization. A first character outside the
	    /// Basic Multilingual Plane would be cut in half.
	    /// </summary>
	    public static string singleCharacterForColors = Generic_Colors_Text.Substring(0, 1);
		/// <summary>
		/// Start and stop test labels come from EditColor resources rather than AppStrings_ ones.
		/// The two are separate keys, so each wording can change on its own.
		/// </summary>
		public static readonly string START_TEST = EditColor_StartTest_Text;
		public static readonly string STOP_TEST = EditColor_StopTest_Text;
		public static readonly string SPECIAL_EVENT = AppStrings_SPECIAL_EVENT;
	}
}
