/*
 * Builds the page from its XAML markup and hides any navigation bar above it.
 */
using Veldafen.Views.Resources.Languages;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Veldafen.Views
{
	public partial class NewScheduleDetailsPage : ContentPage
	{
		public NewScheduleDetailsPage()
		{
			InitializeComponent();
			// Only applies when this page is shown inside a NavigationPage.
			NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
