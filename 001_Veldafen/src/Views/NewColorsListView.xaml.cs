/*
 * Code-behind for a XAML content view whose constructor only loads its compiled markup, adding no
 * logic.
 */
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using DLToolkit.Forms.Controls;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewColorsListView : ContentView
    {
        public NewColorsListView()
        {
            // Builds the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
