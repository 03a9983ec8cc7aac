namespace Veldafen.Views
{
    using Veldafen.ViewModels;
    using Veldafen.Views.Resources.Languages;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using XFGloss;

    using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

    /// <summary>
    /// Class NewVerifyAwsControllerPage.
    /// Implements the <see cref="Xamarin.Forms.ContentPage" />
    /// </summary>
    /// <seealso cref="Xamarin.Forms.ContentPage" />
    public partial class NewVerifyAwsControllerPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NewVerifyAwsControllerPage"/> class.
        /// </summary>
        public NewVerifyAwsControllerPage()
        {
            // Builds the XAML tree and applies its bindings, including the validator behaviors
            // that bind IsValid through the page's BindingContext, so it must run before anything
            // touches named elements.
            this.InitializeComponent();

            // Keeps the navigation bar visible so the user can back out of verification.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, true);
        }
    }
}
