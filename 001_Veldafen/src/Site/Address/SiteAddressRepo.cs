/*
 * Stores a site address string in the settings plugin under a key the caller supplies. A null or
 * empty key makes SaveAddress do nothing and makes LoadAddress return null. A stored empty string
 * also loads as null.
 */
using Plugin.Settings.Abstractions;

namespace Veldafen.Site.Address
{
    public class SiteAddressRepo : ISiteAddressRepo
    {
        private readonly ISettings _settingsService;
        
        public SiteAddressRepo(ISettings settings)
        {
            _settingsService = settings;
        }

        public void SaveAddress(string siteAddressKey, string address)
        {
            if (string.IsNullOrEmpty(siteAddressKey))
            {
                return;
            }

            _settingsService.AddOrUpdateValue(siteAddressKey, address);
        }

        public string LoadAddress(string siteAddressKey)
        {
            if (string.IsNullOrEmpty(siteAddressKey))
            {
                return null;
            }
            
            // The null default means a key that was never saved also yields null.
            var address = _settingsService.GetValueOrDefault(siteAddressKey, (string)null);
            if( string.IsNullOrEmpty(address))
            {
                return null;
            }

            return address;
        }
    }
}
