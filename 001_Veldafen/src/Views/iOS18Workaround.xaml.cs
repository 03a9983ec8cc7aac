/*
 * Code-behind for a Xamarin.Forms page whose XAML markup is compiled at build time.
 */
using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class iOS18Workaround : ContentPage
    {
        public iOS18Workaround()
        {
			InitializeComponent();
        }
	}
}
