/*
 * Builds an SSO user from the JSON text of a login response and checks the response before copying
 * any field out. The string constructor first runs ValidateLoginResponseOrThrow, which parses the
 * text and throws ArgumentException through small guard helpers in these cases: a required value
 * is blank, the uuid equals the empty Guid's text, both name variants are blank, or roles is
 * empty. Only after that does the constructor parse the text again and map the session data,
 * identity, locale and names.
 */
using Veldafen.Services.Constants;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Veldafen.Models
{
    public class HunterSsoUser
    {
        public HunterSsoLoginData LoginData { get; set; }
        public Guid Uuid { get; set; }
        public string EmailAddress { get; set; }
        public string TimeZone { get; }
        public string Language { get; }
        public Dictionary<string, string> Roles { get; }
        public string FirstName { get; set; }
        public string LastName { get; set; }


        /// <summary>
        /// Gives LoginData an empty instance and nothing else. TimeZone, Language and Roles have no
        /// setter, so they stay null here; only the JSON constructor can fill them.
        /// </summary>
        public HunterSsoUser()
        {
            LoginData = new HunterSsoLoginData();
        }

        public HunterSsoUser(string hunterSsoLoginResponseJson)
        {
            // Validation runs first, so a rejected response throws before any property is set.
            // Validation parses the text on its own, so the JSON is parsed twice.
            ValidateLoginResponseOrThrow(hunterSsoLoginResponseJson);
            var parsedSsoResponse = JObject.Parse(hunterSsoLoginResponseJson);

            LoginData = new HunterSsoLoginData
            {
                SessionId = parsedSsoResponse["sessid"].ToString(),
                Token = parsedSsoResponse["token"].ToString()
            };
            Uuid = new Guid(parsedSsoResponse["user"]["uuid"].ToString());
            Roles = parsedSsoResponse["user"]["roles"].ToObject<Dictionary<string, string>>();
            EmailAddress = parsedSsoResponse["user"]["mail"].ToString();
            TimeZone = parsedSsoResponse["user"]["timezone"].ToString();
            // A blank or whitespace-only language falls back to "en". Otherwise the untrimmed
            // value is kept, so " de" stays " de".
            Language = parsedSsoResponse["user"]["language"].ToString().Trim() == "" ? "en" : parsedSsoResponse["user"]["language"].ToString();
            // Uses safe_value and falls back to value when safe_value is blank, e.g. safe_value ""
            // with value "X" gives "X". Validation has already required at least one of the two to
            // be non-blank.
            FirstName = string.IsNullOrWhiteSpace(parsedSsoResponse["user"]["field_first_name"]["und"][0]["safe_value"].ToString()) ? parsedSsoResponse["user"]["field_first_name"]["und"][0]["value"].ToString() : parsedSsoResponse["user"]["field_first_name"]["und"][0]["safe_value"].ToString();
            LastName = string.IsNullOrWhiteSpace(parsedSsoResponse["user"]["field_last_name"]["und"][0]["safe_value"].ToString()) ? parsedSsoResponse["user"]["field_last_name"]["und"][0]["value"].ToString() : parsedSsoResponse["user"]["field_last_name"]["und"][0]["safe_value"].ToString();
        }

        public override string ToString()
        {
            // Formats as the email, a comma and a space, then the uuid.
            return $"{EmailAddress}, {Uuid}";
        }

        /// <summary>
        /// Throws only when every value in the pairs fails the blank check, so one non-blank value
        /// is enough to pass. Each failing key is collected with a trailing ", ".
        /// </summary>
        internal static void ThrowArgumentExceptionIfAllNullOrEmpty(Dictionary<string, string> propertyValuePairs)
        {

            bool isAllEmpty = true;
            string loggedParameters = string.Empty;
            foreach (KeyValuePair<string, string> pair in propertyValuePairs)
            {
                try
                {
                    // The single-value guard reports a blank value by throwing, so the catch below
                    // is how a failure is detected. Reaching the next line means this value is
                    // usable.
                    ThrowArgumentExceptionIfNullOrEmpty(pair.Value, pair.Key);
                    isAllEmpty = false;
                }
                catch (Exception)
                {
                    loggedParameters += (pair.Key + ", ");
                    continue;
                }
            }

            if (isAllEmpty)
            {
                // Drops the final ", ", so two blank first-name parts read
                // "field_first_name.safe_value, field_first_name.value" in the message.
                loggedParameters = loggedParameters.Substring(0, loggedParameters.Length - 2);

                throw new ArgumentException(string.Format(AppStrings.INVALID_SSO_LOGIN_EXCEPTION_MESSAGE, loggedParameters));
            }
        }

        private void ValidateLoginResponseOrThrow(string loginResponseJson)
        {
            ThrowArgumentExceptionIfNullOrEmpty(loginResponseJson, "loginResponseJson");
            var parsedLoginResponse = JObject.Parse(loginResponseJson);
            ThrowArgumentExceptionIfNullObject(parsedLoginResponse, "JObject");
            ThrowArgumentExceptionIfNullOrEmpty(parsedLoginResponse["sessid"].ToString(), "sessid");
            ThrowArgumentExceptionIfNullOrEmpty(parsedLoginResponse["token"].ToString(), "token");
            ThrowArgumentExceptionIfNullObject(parsedLoginResponse["user"], "user");
            ThrowArgumentExceptionIfNullOrEmpty(parsedLoginResponse["user"]["uuid"].ToString(), "uuid");
            // Rejects a uuid whose text equals Guid.Empty.ToString(); without this check the
            // constructor would store Guid.Empty as the user's id.
            if (parsedLoginResponse["user"]["uuid"].ToString() == Guid.Empty.ToString())
            {
                throw new ArgumentException(string.Format(AppStrings.INVALID_SSO_LOGIN_EXCEPTION_MESSAGE, "uuid"));
            }
            ThrowArgumentExceptionIfNullOrEmpty(parsedLoginResponse["user"]["mail"].ToString(), "mail");
            // Each name passes when either safe_value or value in the first "und" entry is
            // non-blank, the same pair the constructor chooses between.
            ThrowArgumentExceptionIfAllNullOrEmpty(
                new Dictionary<string, string> {
                    { "field_first_name.safe_value", parsedLoginResponse["user"]["field_first_name"]["und"][0]["safe_value"].ToString()},
                    { "field_first_name.value",  parsedLoginResponse["user"]["field_first_name"]["und"][0]["value"].ToString()}}
            );
            ThrowArgumentExceptionIfAllNullOrEmpty(
                new Dictionary<string, string> {
                    { "field_last_name.safe_value", parsedLoginResponse["user"]["field_last_name"]["und"][0]["safe_value"].ToString()},
                    { "field_last_name.value",  parsedLoginResponse["user"]["field_last_name"]["und"][0]["value"].ToString()}}
            );
            // Roles must deserialize to a dictionary with at least one entry.
            ThrowArgumentExceptionIfInvalidCollection(parsedLoginResponse["user"]["roles"].ToObject<Dictionary<string, string>>(), "roles");
        }

        private static void ThrowArgumentExceptionIfInvalidCollection<T>(ICollection<T> collection, string parameterName)
        {
            if (collection == null || collection.Count == 0)
            {
                throw new ArgumentException(string.Format(AppStrings.INVALID_SSO_LOGIN_EXCEPTION_MESSAGE, parameterName));
            }
        }

        private static void ThrowArgumentExceptionIfNullObject(object missingObject, string objectName)
        {
            if (missingObject == null)
            {
                throw new ArgumentException(string.Format(AppStrings.INVALID_SSO_LOGIN_EXCEPTION_MESSAGE, objectName));
            }
        }

        /// <summary>
        /// IsNullOrWhiteSpace is used, so null, empty and whitespace-only text all throw, with the
        /// given name formatted into the shared message.
        /// </summary>
        private static void ThrowArgumentExceptionIfNullOrEmpty(string missingParameter, string missingParameterName)
        {
            if (string.IsNullOrWhiteSpace(missingParameter))
            {
                throw new ArgumentException(string.Format(AppStrings.INVALID_SSO_LOGIN_EXCEPTION_MESSAGE, missingParameterName));
            }
        }
    }
}
