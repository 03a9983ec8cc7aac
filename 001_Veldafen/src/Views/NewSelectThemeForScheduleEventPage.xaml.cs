/*
 * Builds a content page from its XAML markup and hides the navigation bar for it.
 */
using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
	public partial class NewSelectThemeForScheduleEventPage : ContentPage
	{
		public NewSelectThemeForScheduleEventPage()
		{
			InitializeComponent();
			// Takes effect only when the page is shown inside a NavigationPage, which then shows
			// no bar for this page.
			NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
