/*
 * Binds the user record of an SSO login response with Json.NET, together with the serializer
 * settings and a string-to-long converter it relies on. Many entity fields arrive wrapped in an
 * "und" array, and small wrapper classes such as FieldDataList, CompanyAddressList and
 * PermittedSsoClientsList bind them. Several numeric values go through ParseStringConverter, which
 * parses them from text on read and writes them back as text. The Serialize extension and the
 * Converter settings handle writing a login response to JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Globalization;
using System.Security.Permissions;
using Veldafen.Services.Constants;

namespace Veldafen.Models
{
    /// <summary>
    /// Mirrors the user object one property per JSON key through JsonProperty. Properties without a
    /// converter get Json.NET's default handling for their type.
    /// </summary>
    public class User
    {
        /// <summary>
        /// ParseStringConverter reads the value as a string and parses it, so "42" becomes 42. Text
        /// that does not parse as a 64-bit integer throws.
        /// </summary>
        [JsonProperty("uid")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long Uid { get; set; }

        [JsonProperty("uuid")]
        public Guid Uuid { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("mail")]
        public string Mail { get; set; }

        [JsonProperty("theme")]
        public string Theme { get; set; }

        [JsonProperty("signature")]
        public string Signature { get; set; }

        [JsonProperty("signature_format")]
        public string SignatureFormat { get; set; }

        /// <summary>
        /// Created and Access use the same string-to-long converter as Uid, so each keeps the plain
        /// integer from the JSON without any date conversion.
        /// </summary>
        [JsonProperty("created")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long Created { get; set; }

        [JsonProperty("access")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long Access { get; set; }

        /// <summary>
        /// Login has no converter, unlike Created and Access, so it relies on Json.NET's default
        /// conversion to long.
        /// </summary>
        [JsonProperty("login")]
        public long Login { get; set; }

        [JsonProperty("status")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long Status { get; set; }

        [JsonProperty("timezone")]
        public string Timezone { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }

        /// <summary>
        /// Picture is typed object, so Json.NET keeps whatever token it finds: null, a primitive or
        /// a JObject.
        /// </summary>
        [JsonProperty("picture")]
        public object Picture { get; set; }

        /// <summary>
        /// Data is bound as a bool, so the JSON value must convert to true or false.
        /// </summary>
        [JsonProperty("data")]
        public bool Data { get; set; }

        /// <summary>
        /// Roles binds a JSON object to string pairs. HunterSsoUser requires this map to have at
        /// least one entry.
        /// </summary>
        [JsonProperty("roles")]
        public Dictionary<string, string> Roles { get; set; }

        /// <summary>
        /// Each List&lt;object&gt; field expects a JSON array and holds its elements untyped, as
        /// primitives or JToken objects.
        /// </summary>
        [JsonProperty("field_taxonomy_flags")]
        public List<object> FieldTaxonomyFlags { get; set; }

        /// <summary>
        /// The name fields use the "und" wrapper of FieldDataList. HunterSsoUser reads the same
        /// first-entry safe_value and value by path from the raw JSON.
        /// </summary>
        [JsonProperty("field_first_name")]
        public FieldDataList FieldFirstName { get; set; }

        [JsonProperty("field_last_name")]
        public FieldDataList FieldLastName { get; set; }

        [JsonProperty("field_migrate")]
        public List<object> FieldMigrate { get; set; }

        /// <summary>
        /// Wrapped in "und" like the name fields, but each entry carries only a tid, which is
        /// converted to long.
        /// </summary>
        [JsonProperty("field_permitted_sso_clients")]
        public PermittedSsoClientsList FieldPermittedSsoClients { get; set; }

        [JsonProperty("field_birthday")]
        public List<object> FieldBirthday { get; set; }

        [JsonProperty("field_commercial_controller")]
        public List<object> FieldCommercialController { get; set; }

        [JsonProperty("field_commercial_project_leads")]
        public List<object> FieldCommercialProjectLeads { get; set; }

        [JsonProperty("field_commercial_rotor")]
        public List<object> FieldCommercialRotor { get; set; }

        [JsonProperty("field_commercial_valve")]
        public List<object> FieldCommercialValve { get; set; }

        [JsonProperty("field_employees")]
        public List<object> FieldEmployees { get; set; }

        [JsonProperty("field_fax")]
        public List<object> FieldFax { get; set; }

        [JsonProperty("field_hi_efficiency_nozzle")]
        public List<object> FieldHiEfficiencyNozzle { get; set; }

        [JsonProperty("field_hmds_account_number")]
        public List<object> FieldHmdsAccountNumber { get; set; }

        [JsonProperty("field_job_referral_opt")]
        public List<object> FieldJobReferralOpt { get; set; }

        [JsonProperty("field_lighting")]
        public List<object> FieldLighting { get; set; }

        [JsonProperty("field_markets_you_work_in")]
        public List<object> FieldMarketsYouWorkIn { get; set; }

        [JsonProperty("field_micro_irrigation")]
        public List<object> FieldMicroIrrigation { get; set; }

        [JsonProperty("field_mobile_phone")]
        public List<object> FieldMobilePhone { get; set; }

        [JsonProperty("field_phone_number")]
        public List<object> FieldPhoneNumber { get; set; }

        [JsonProperty("field_preferred_design_software")]
        public List<object> FieldPreferredDesignSoftware { get; set; }

        [JsonProperty("field_qualification_status")]
        public List<object> FieldQualificationStatus { get; set; }

        [JsonProperty("field_residential_controller")]
        public List<object> FieldResidentialController { get; set; }

        [JsonProperty("field_residential_project_leads")]
        public List<object> FieldResidentialProjectLeads { get; set; }

        [JsonProperty("field_residential_rotor")]
        public List<object> FieldResidentialRotor { get; set; }

        [JsonProperty("field_residential_valve")]
        public List<object> FieldResidentialValve { get; set; }

        [JsonProperty("field_sales_rep_email")]
        public List<object> FieldSalesRepEmail { get; set; }

        [JsonProperty("field_sales_rep_name")]
        public List<object> FieldSalesRepName { get; set; }

        [JsonProperty("field_sensor")]
        public List<object> FieldSensor { get; set; }

        [JsonProperty("field_services")]
        public List<object> FieldServices { get; set; }

        [JsonProperty("field_sign_up_for_digital_statem")]
        public FieldDataList FieldSignUpForDigitalStatem { get; set; }

        [JsonProperty("field_spray_head")]
        public List<object> FieldSprayHead { get; set; }

        [JsonProperty("field_spray_nozzles")]
        public List<object> FieldSprayNozzles { get; set; }

        [JsonProperty("field_title")]
        public List<object> FieldTitle { get; set; }

        [JsonProperty("field_website")]
        public FieldDataList FieldWebsite { get; set; }

        [JsonProperty("field_year_design_projects")]
        public List<object> FieldYearDesignProjects { get; set; }

        [JsonProperty("field_year_established")]
        public List<object> FieldYearEstablished { get; set; }

        [JsonProperty("field_year_installation_projects")]
        public List<object> FieldYearInstallationProjects { get; set; }

        [JsonProperty("field_full_name")]
        public List<object> FieldFullName { get; set; }

        [JsonProperty("field_description")]
        public List<object> FieldDescription { get; set; }

        [JsonProperty("field_customer_type")]
        public FieldDataList FieldCustomerType { get; set; }

        /// <summary>
        /// The company address is also wrapped in "und", holding a list of structured address
        /// entries.
        /// </summary>
        [JsonProperty("field_company_address")]
        public CompanyAddressList FieldCompanyAddress { get; set; }

        [JsonProperty("field_report_id")]
        public List<object> FieldReportId { get; set; }

        [JsonProperty("field_referral_suspended")]
        public FieldDataList FieldReferralSuspended { get; set; }

        [JsonProperty("field_additional_services")]
        public List<object> FieldAdditionalServices { get; set; }

        [JsonProperty("field_hunter_authorized_purchase")]
        public FieldDataList FieldHunterAuthorizedPurchase { get; set; }

        [JsonProperty("field_sales_region")]
        public List<object> FieldSalesRegion { get; set; }

        [JsonProperty("field_branch_location")]
        public List<object> FieldBranchLocation { get; set; }

        [JsonProperty("field_sugar_user_id")]
        public List<object> FieldSugarUserId { get; set; }

        [JsonProperty("field_sugar_company_account_id")]
        public List<object> FieldSugarCompanyAccountId { get; set; }

        [JsonProperty("field_sen_authorized_purchaser")]
        public FieldDataList FieldSenAuthorizedPurchaser { get; set; }

        [JsonProperty("field_gl_number")]
        public List<object> FieldGlNumber { get; set; }

        [JsonProperty("field_sen_customer_serv")]
        public FieldDataList FieldSenCustomerServ { get; set; }

        [JsonProperty("field_distributor_bill_to_number")]
        public List<object> FieldDistributorBillToNumber { get; set; }

        [JsonProperty("field_branch_ship_to_number")]
        public List<object> FieldBranchShipToNumber { get; set; }

        [JsonProperty("field_cherwell_user_id")]
        public List<object> FieldCherwellUserId { get; set; }

        [JsonProperty("field_primary_csr")]
        public List<object> FieldPrimaryCsr { get; set; }

        [JsonProperty("field_hpp_point_balance")]
        public List<object> FieldHppPointBalance { get; set; }

        [JsonProperty("field_training_expert")]
        public FieldDataList FieldTrainingExpert { get; set; }

        [JsonProperty("field_training_expert_installer")]
        public FieldDataList FieldTrainingExpertInstaller { get; set; }

        [JsonProperty("field_training_expert_date")]
        public List<object> FieldTrainingExpertDate { get; set; }

        [JsonProperty("field_training_installer_date")]
        public List<object> FieldTrainingInstallerDate { get; set; }

        [JsonProperty("field_force_push_sso_servers")]
        public FieldDataList FieldForcePushSsoServers { get; set; }

        [JsonProperty("field_pending_service_requests")]
        public List<object> FieldPendingServiceRequests { get; set; }

        [JsonProperty("field_account_type")]
        public FieldDataList FieldAccountType { get; set; }

        [JsonProperty("field_authorized_holm")]
        public FieldDataList FieldAuthorizedHolm { get; set; }

        /// <summary>
        /// force_password_change goes through the string-to-long converter, so it is stored as a
        /// long, not a bool.
        /// </summary>
        [JsonProperty("force_password_change")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long ForcePasswordChange { get; set; }

        [JsonProperty("realname")]
        public string Realname { get; set; }
    }

    /// <summary>
    /// Binds the "und" array of an entity field. It matches the field.und[0] path that
    /// HunterSsoUser reads from raw JSON.
    /// </summary>
    public class FieldDataList
    {
        [JsonProperty("und")]
        public List<FieldData> Data { get; set; }
    }

    public class CompanyAddressList
    {
        [JsonProperty("und")]
        public List<CompanyAddress> CompanyAddresses { get; set; }
    }

    /// <summary>
    /// One postal address. The members typed object take whatever token appears, including null.
    /// </summary>
    public class CompanyAddress
    {
        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("administrative_area")]
        public string AdministrativeArea { get; set; }

        [JsonProperty("sub_administrative_area")]
        public object SubAdministrativeArea { get; set; }

        [JsonProperty("locality")]
        public string Locality { get; set; }

        [JsonProperty("dependent_locality")]
        public object DependentLocality { get; set; }

        /// <summary>
        /// Kept as sent, so a postal code with letters, spaces, a dash or leading zeros reads as is.
        /// </summary>
        [JsonProperty("postal_code")]
        public string PostalCode { get; set; }

        [JsonProperty("thoroughfare")]
        public string Thoroughfare { get; set; }

        [JsonProperty("premise")]
        public string Premise { get; set; }

        [JsonProperty("sub_premise")]
        public object SubPremise { get; set; }

        [JsonProperty("organisation_name")]
        public object OrganisationName { get; set; }

        [JsonProperty("name_line")]
        public object NameLine { get; set; }

        [JsonProperty("first_name")]
        public object FirstName { get; set; }

        [JsonProperty("last_name")]
        public object LastName { get; set; }

        [JsonProperty("data")]
        public object Data { get; set; }
    }

    /// <summary>
    /// One field value with Value and SafeValue as strings. HunterSsoUser uses safe_value and falls
    /// back to value when safe_value is blank.
    /// </summary>
    public class FieldData
    {
        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("format")]
        public object Format { get; set; }

        [JsonProperty("safe_value")]
        public string SafeValue { get; set; }
    }

    public class PermittedSsoClientsList
    {
        [JsonProperty("und")]
        public List<TidClass> TidList { get; set; }
    }

    /// <summary>
    /// tid goes through ParseStringConverter, so the string "12" ends up as the long 12.
    /// </summary>
    public class TidClass
    {
        [JsonProperty("tid")]
        [JsonConverter(typeof(ParseStringConverter))]
        public long Tid { get; set; }
    }

    /// <summary>
    /// ToJson is an extension method, so any HunterSsoLoginResponse can call it directly. It uses
    /// the Converter settings instead of Json.NET's defaults.
    /// </summary>
    public static class Serialize
    {
        public static string ToJson(this HunterSsoLoginResponse self) => JsonConvert.SerializeObject(self, Veldafen.Models.Converter.Settings);
    }

    internal static class Converter
    {
        /// <summary>
        /// On read, metadata properties such as $type and $id are handled as ordinary data, and
        /// date-like strings stay strings. IsoDateTimeConverter writes DateTime values in ISO 8601
        /// and treats zone-less date text it parses as UTC.
        /// </summary>
        public static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters = { new Newtonsoft.Json.Converters.IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeUniversal } },
        };
    }

    internal class ParseStringConverter : JsonConverter
    {
        /// <summary>
        /// Claims only long and long?, so registering it in a converter list leaves all other types
        /// to Json.NET.
        /// </summary>
        public override bool CanConvert(Type t) => t == typeof(long) || t == typeof(long?);

        public override object ReadJson(JsonReader reader, Type t, object existingValue,
            JsonSerializer serializer)
        {
            // A JSON null returns null before any parsing.
            if (reader.TokenType == JsonToken.Null) return null;
            // The token is first read as a string and then parsed with Int64.TryParse under the
            // current culture. "-7" gives -7. "abc", or "9223372036854775808" (one past
            // long.MaxValue), fails and throws.
            var value = serializer.Deserialize<string>(reader);
            long l;
            if (Int64.TryParse(value, out l))
            {
                return l;
            }
            throw new Exception("Cannot unmarshal type long");
        }

        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            // Writes the number back as text, so 1500 becomes "1500", the same string form
            // ReadJson accepts.
            var value = (long)untypedValue;
            serializer.Serialize(writer, value.ToString());
            return;
        }

        /// <summary>
        /// One shared instance, for places that need a converter object rather than a type.
        /// </summary>
        public static readonly ParseStringConverter Singleton = new ParseStringConverter();
    }
}
