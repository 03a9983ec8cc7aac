/*
 * Xamarin.Forms page whose constructor loads its XAML-defined layout, then hides the navigation
 * bar.
 */
namespace Veldafen.Views
{
    using Veldafen.Views.Resources.Languages;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewSelectGroupForScheduleEventPage : ContentPage
    {
        public NewSelectGroupForScheduleEventPage()
        {
            InitializeComponent();
            // The flag only has an effect while the page sits inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
