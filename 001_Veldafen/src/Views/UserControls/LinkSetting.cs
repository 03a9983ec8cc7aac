using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    /// <summary>
    /// A settings row that opens something when tapped: its Text runs its Command.
    /// </summary>
    public class LinkSetting : Button
    {
        public LinkSetting()
        {
            BackgroundColor = Color.Transparent;
            TextColor = Color.White;
            HorizontalOptions = LayoutOptions.Start;
            Padding = new Thickness(20, 10);
        }
    }
}
