/*
 * Code-behind for a content view whose markup is compiled with the assembly.
 */
using Prism.Mvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ColorsListView : ContentView
    {
        public ColorsListView()
        {
            // Builds the child controls declared in the view's XAML.
            InitializeComponent();
        }
    }
}
