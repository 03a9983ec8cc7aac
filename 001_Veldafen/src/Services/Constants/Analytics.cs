/*
 * Central string constants for analytics: event names, the property keys that go with them, and
 * one integer limit. Values whose names end in EVENT_TYPE read as event names and fit the
 * eventType argument of IAzureAnalyticsWrapper.TrackEvent, while those ending in KEY read as keys
 * for its property dictionary. Being const, each value is copied into the code that uses it at
 * compile time, so a changed value shows up in reports only after that code is rebuilt.
 */
using System;

namespace Veldafen.Services.Constants
{
    public static class Analytics
    {
        public const string ANALYTICS_NAVIGATION_EVENT_TYPE = "Navigation";
        public const string ANALYTICS_EXCEPTION_EVENT_TYPE = "Exception";
        public const string ANALYTICS_API_CALL_EVENT_TYPE = "API Call";
        public const string ANALYTICS_COMMAND_FAIL_AFTER_RETRIES_EVENT_TYPE = "Full Command Failure After Retries";
        public const string ANALYTICS_COMMAND_SUCCEEDED_EVENT_TYPE = "Successful Controller Command";
        public const string ANALYTICS_VELDAFEN_TWO_SYSTEM_TYPE_EVENT_TYPE = "Veldafen Two System Type";
        public const string ANALYTICS_VELDAFEN_ONE_SYSTEM_TYPE_EVENT_TYPE = "Veldafen One System Type";
        public const string ANALYTICS_VELDAFEN_MIX_SYSTEM_TYPE_EVENT_TYPE = "Veldafen Mixed System Type";
        public const string ANALYTICS_FIRMWARE_UPDATE_EVENT_TYPE = "Firmware Updates";
        public const string ANALYTICS_SSO_LOGIN_EVENT_TYPE = "SSO Login";
        public const string ANALYTICS_CREATE_NEW_SSO_ACCOUNT = "Create new SSO Account";
        public const string ANALYTICS_FORGOT_SSO_PASSWORD = "Forgot SSO Password";
        public const string ANALYTICS_OPEN_VELDAFEN_CLOUD_QUICK_START_GUIDE = "Open Cloud Quick Start Guide";
        public const string ANALYTICS_OPEN_VELDAFEN_CLOUD_SUPPORT = "Open Cloud Support Page";
        public const string ANALYTICS_OPEN_VELDAFEN_TECHNOLOGY = "Open Veldafen Technology Page";
        public const string ANALYTICS_AWS_CREDENTIALS_RENEWAL_EVENT_TYPE = "AWS Credential renewal";
        public const string ANALYTICS_CONTROLLER_STATUS_OUT_OF_SYNC_EVENT_TYPE = "Controller Sync Status";
        /// <summary>
        /// Property keys start here; each one names an entry in an event's string dictionary, not
        /// an event itself.
        /// </summary>
        public const string ANALYTICS_NAVIGATING_TO_ARGS_KEY = "Navigating To";
        public const string ANALYTICS_API_COMMAND_ARGS_KEY = "API Command";
        public const string ANALYTICS_VELDAFEN_RETURN_STATUS_CODE_ARGS_KEY = "Veldafen Return Status Code";
        public const string ANALYTICS_HTTP_RESPONSE_CODE_ARGS_KEY = "HTTP Response Code";
        public const string ANALYTICS_API_EXCEPTION_ARGS_KEY = "API Call Exception";
        public const string ANALYTICS_EXCEPTION_MESSAGE_ARGS_KEY = "Exception Message";
        public const string ANALYTICS_CONTROLLER_NAME_ARGS_KEY = "Controller Name";
        public const string ANALYTICS_API_COMMAND_DURATION_KEY = "Command Duration";
        public const string ANALYTICS_SSO_RESPONSE_KEY = "SSO Http Status Code";
        public const string ANALYTICS_SSO_LOGIN_SUCCEEDED_KEY = "SSO Login Succeeded";
        public const string ANALYTICS_OPEN_URI_SUCCEEDED_KEY = "Open URI Succeeded";
        public const string ANALYTICS_AWS_CREDENTIALS_RENEWAL_FAILED_KEY = "AWS Credentials renewal failed";
        public const string ANALYTICS_IS_IN_CLOUD_MODE_KEY = "Is In Cloud Mode";
        public const string ANALYTICS_IS_FAVORITES_TURNED_ON = "Is Favorites Feature Turned On";
        public const string ANALYTICS_FAVORITE_FEATURE_TOGGLE_STATUS_KEY = "Favorite Feature Toggle Status";
        public const string ANALYTICS_RESPONSE_STATUS_CODE = "Status";
        /// <summary>
        /// The only int here: a limit of 64, named for message length.
        /// </summary>
        public const int ANALYTICS_MAX_MESSAGE_LENGTH = 64;
        /// <summary>
        /// A fixed message value rather than an event name or a property key.
        /// </summary>
        public const string ANALYTICS_AWS_LOGIN_FAILED_MESSAGE = "First AWS login through Lamda failed.";

        /// <summary>
        /// Controller health events; these and the groups below drop the ANALYTICS_ prefix but keep
        /// the same EVENT_TYPE and KEY naming.
        /// </summary>
        public const string CONTROLLERS_NOT_RESPONDING_EVENT_TYPE = "Controllers Not Responding";
        public const string CONTROLLERS_WITH_LOW_WIFI_EVENT_TYPE = "Controllers With Low WiFi";

        /// <summary>
        /// One event type with two property keys: the originating method and the name of the
        /// duplicate controller.
        /// </summary>
        public const string DUPLICATE_CONTROLLER_EVENT_TYPE = "Duplicate Controller";
        public const string DUPLICATE_CONTROLLER_ORIGINATING_METHOD_KEY = "Originating Method";
        public const string DUPLICATE_CONTROLLER_NAME_KEY = "Duplicate Controller Name";

        // Master Power Toggle Button
        public const string UPDATE_MASTER_POWER_OPTION_EVENT_TYPE = "Updating Master Power Option";
        /// <summary>
        /// Property key for the chosen option in the update event above; the two toggle events
        /// carry the on or off direction in their names.
        /// </summary>
        public const string MASTER_POWER_OPTION_KEY = "Master Power Option";
        public const string MASTER_POWER_TOGGLED_OFF_EVENT_TYPE = "Master Power Toggled Off";
        public const string MASTER_POWER_TOGGLED_ON_EVENT_TYPE = "Master Power Toggled On";
    }
}
