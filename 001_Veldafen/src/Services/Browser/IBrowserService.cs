/*
 * Opens a web page inside the app or in an external browser, tagged with an analytics event type.
 */
namespace Veldafen.Services.Browser
{
    public interface IBrowserService
    {
        void OpenWebpage(string url, string analyticsEventType);
        void OpenExternalWebpage(string url, string analyticsEventType);
    }
}
