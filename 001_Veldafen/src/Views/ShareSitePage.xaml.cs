using Veldafen.ViewModels;
using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Veldafen.Views {
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class ShareSitePage : ContentPage {
    #region Constructor ==================================================================

    public ShareSitePage() {
      InitializeComponent();

      // The XAML draws its own VeldafenNavBar with a back button, so the platform navigation bar is
      // hidden.
      NavigationPage.SetHasNavigationBar(this, false);
    }

    #endregion
  }
}
