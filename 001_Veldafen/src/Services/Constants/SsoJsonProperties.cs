/*
 * Lists JSON property names for single sign-on data: session id, token, the user record with uuid,
 * mail, timezone, language and roles, and several field_ entries. The values are lowercase
 * snake_case and must match exactly.
 */
namespace Veldafen.Services.Constants;

public static class SsoJsonProperties
{
	// SSO JSON properties
	public const string SESSION_ID = "sessid";
	public const string TOKEN = "token";
	public const string USER = "user";
	public const string UUID = "uuid";
	public const string MAIL = "mail";
	public const string TIMEZONE = "timezone";
	public const string LANGUAGE = "language";
	public const string FIRST_NAME = "field_first_name";
	public const string LAST_NAME = "field_last_name";
	public const string UND = "und";
	public const string SAFE_VALUE = "safe_value";
	public const string VALUE = "value";
	public const string CUSTOMER_TYPE = "field_customer_type";
	public const string ACCOUNT_TYPE = "field_account_type";
	public const string ROLES = "roles";
}
