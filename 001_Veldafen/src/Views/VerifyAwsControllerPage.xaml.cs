namespace Veldafen.Views
{
    public partial class VerifyAwsControllerPage : global::Xamarin.Forms.ContentPage
    {
        public VerifyAwsControllerPage()
        {
            InitializeComponent();
            // Hidden because the page supplies its own VeldafenNavBar with a back button.
            global::Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
