namespace Veldafen.Services.Constants
{
    /// <summary>
    /// Keys of per-site values in the settings store.
    /// </summary>
    public static class Settings
    {
        public static string GetPowerButtonOptionKeyWith(string siteGuid)
        {
            return "PowerButtonOption_" + siteGuid;
        }

        /// <summary>
        /// OnSitesPageAppearing reads the same key as the literal "SiteAddress_" + guid.
        /// </summary>
        public static string GetAddressKeyWith(string siteGuid)
        {
            return "SiteAddress_" + siteGuid;
        }
    }
}
