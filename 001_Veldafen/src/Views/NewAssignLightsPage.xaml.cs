/*
 * Code-behind for a XAML content page whose constructor only builds the page from its compiled
 * XAML markup.
 */
namespace Veldafen.Views
{
    using Veldafen.Views.Resources.Languages;
    using Veldafen.ViewModels;
    using Prism;
    using Prism.Navigation;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Forms.Xaml;

    using Device = Xamarin.Forms.Device;
    using Page = Xamarin.Forms.Page;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAssignLightsPage : ContentPage
    {
        public NewAssignLightsPage()
        {
            // Creates the controls declared in the XAML, so named elements exist only after this
            // call.
            InitializeComponent();
        }
    }
}
