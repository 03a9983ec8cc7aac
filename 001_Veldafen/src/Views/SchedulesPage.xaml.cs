namespace Veldafen.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    /// <summary>
    /// Defines the <see cref="SchedulesPage" />.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulesPage : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SchedulesPage"/> class.
        /// </summary>
        public SchedulesPage()
        {
            this.InitializeComponent();
            // The system navigation bar is hidden because the page draws its own VeldafenNavBar at
            // the top of its layout.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
