/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChassisStatusPage : ContentPage {
        public ChassisStatusPage() {
            // Builds the XAML-declared controls, so named elements exist only after this call.
            InitializeComponent();
        }
    }
}
