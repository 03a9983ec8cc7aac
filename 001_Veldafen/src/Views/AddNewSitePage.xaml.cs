/*
 * Page code-behind whose constructor builds the content declared in its XAML.
 */
using Xamarin.Forms.Xaml;

namespace Veldafen.Views
{
    public partial class AddNewSitePage : Xamarin.Forms.ContentPage
    {
        public AddNewSitePage()
        {
            // Builds the XAML-declared elements; anything added to this constructor must follow
            // it.
            InitializeComponent();
        }
    }
}
