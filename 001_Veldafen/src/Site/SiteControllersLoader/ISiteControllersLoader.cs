/*
 * Declares an async load of controller data for one site GUID.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Veldafen.Site.SiteControllersLoader
{
    public interface ISiteControllersLoader
    {
        Task<List<ControllerData>> Execute(string siteGuid);
    }
}
