/*
 * A Xamarin.Forms page whose whole layout comes from its XAML, compiled at build time.
 */
using Veldafen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewChassisStatusPage : ContentPage
	{
		public NewChassisStatusPage()
		{
			// Builds the XAML-declared controls; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
