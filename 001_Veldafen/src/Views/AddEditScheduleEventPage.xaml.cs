/*
 * Builds the page from its XAML markup, then hides the bar a NavigationPage would show above it.
 */
namespace Veldafen.Views {
    public partial class AddEditScheduleEventPage : global::Xamarin.Forms.ContentPage {
        
        public AddEditScheduleEventPage() {
            this.InitializeComponent();
            global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
