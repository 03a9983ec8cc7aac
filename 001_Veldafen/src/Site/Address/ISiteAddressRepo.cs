/*
 * Declares synchronous save and load of a site address string under a key.
 */
namespace Veldafen.Site.Address
{
    public interface ISiteAddressRepo
    {
        void SaveAddress(string siteAddressKey, string address);

        string LoadAddress(string siteAddressKey);
    }
}
