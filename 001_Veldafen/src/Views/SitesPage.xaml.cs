using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SitesPage : ContentPage
	{
		public SitesPage()
		{
			InitializeComponent();
			// Hides the system navigation bar; the XAML draws its own VeldafenNavBar with a back
			// button.
			Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
