using Xamarin.Forms;

namespace Veldafen.Views.CustomRenderers
{
    /// <summary>
    /// Base of the app's tabbed pages, so the platform can give them one tab bar renderer.
    /// </summary>
    public class CustomTabbedPage : TabbedPage
    {
    }
}
