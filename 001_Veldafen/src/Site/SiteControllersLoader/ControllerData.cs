/*
 * A plain data holder that pairs a controller's serial number with its custom name; both are
 * settable strings with no checks.
 */
namespace Veldafen.Site.SiteControllersLoader
{
    public class ControllerData
    {
        #region --------------------  Constructors  --------------------

        #endregion

        #region --------------------  Properties   ----------------------
        public string SerialNumber { get; set; }
        public string CustomName { get; set; }
        #endregion

    }
}
