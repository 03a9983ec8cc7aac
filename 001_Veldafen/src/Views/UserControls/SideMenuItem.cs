using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    /// <summary>
    /// One entry of the side menu: its Text runs its Command when tapped.
    /// </summary>
    public class SideMenuItem : Button
    {
        public SideMenuItem()
        {
            BackgroundColor = Color.Transparent;
            TextColor = Color.Black;
            HorizontalOptions = LayoutOptions.Start;
        }
    }
}
