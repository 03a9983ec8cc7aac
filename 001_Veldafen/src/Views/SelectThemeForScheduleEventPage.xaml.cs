/*
 * Content page that loads its XAML layout and hides the navigation bar.
 */
using Prism;
using Xamarin.Forms;

namespace Veldafen.Views
{
	public partial class SelectThemeForScheduleEventPage : Xamarin.Forms.ContentPage
	{
        public SelectThemeForScheduleEventPage()
		{
			InitializeComponent();
			// Only an enclosing NavigationPage reads this setting; without one it has no effect.
			NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
