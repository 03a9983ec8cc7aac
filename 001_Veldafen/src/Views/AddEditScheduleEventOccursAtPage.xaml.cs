/*
 * Content page that loads its XAML layout and shows no navigation bar.
 */
using Xamarin.Forms;

namespace Veldafen.Views
{
	public partial class AddEditScheduleEventOccursAtPage : ContentPage
	{
		public AddEditScheduleEventOccursAtPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
