/*
 * Xamarin.Forms page whose constructor only builds the layout declared in its XAML.
 */
using Xamarin.Forms;

namespace Veldafen.Views
{
    public partial class NewMainPage : ContentPage
    {
        public NewMainPage()
        {
            // Must run before any code touches elements named in the XAML.
            InitializeComponent();
        }
    }
}
