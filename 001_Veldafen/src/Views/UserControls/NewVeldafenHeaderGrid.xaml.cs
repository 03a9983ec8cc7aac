/*
 * Exposes the header's title, picture, visibility flags and commands as bindable properties that
 * the hosting page binds to, and points RootGrid's binding context at the control so the header's
 * own parts bind back to those properties. Each button comes as a pair of a visibility flag and a
 * command. The delete, remove, close and picture flags start false while the back button's starts
 * true, so a page turns the extra parts on rather than hiding them.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    /// <summary>
    /// The new pages' header: a back button, the title (or a picture), and delete, remove and
    /// close buttons that show only when their Is...Visible property says so.
    /// </summary>
    public partial class NewVeldafenHeaderGrid : ContentView
    {
        /// <summary>
        /// The title starts as an empty string rather than null, so parts bound to it get an empty
        /// string when no page sets a title.
        /// </summary>
        public static readonly BindableProperty HeaderBindableTitleProperty =
            BindableProperty.Create(nameof(HeaderBindableTitle), typeof(string), typeof(NewVeldafenHeaderGrid), string.Empty);

        /// <summary>
        /// The picture and its flag are separate: setting HeaderBindableImage alone leaves
        /// HeaderImageVisible false.
        /// </summary>
        public static readonly BindableProperty HeaderBindableImageProperty =
            BindableProperty.Create(nameof(HeaderBindableImage), typeof(ImageSource), typeof(NewVeldafenHeaderGrid));

        public static readonly BindableProperty HeaderImageVisibleProperty =
            BindableProperty.Create(nameof(HeaderImageVisible), typeof(bool), typeof(NewVeldafenHeaderGrid), false);

        /// <summary>
        /// The only flag that starts true; a page that must not offer going back sets it false.
        /// </summary>
        public static readonly BindableProperty BackButtonIsVisibleProperty =
            BindableProperty.Create(nameof(BackButtonIsVisible), typeof(bool), typeof(NewVeldafenHeaderGrid), true);

        /// <summary>
        /// Starts null until the hosting page binds a command to it.
        /// </summary>
        public static readonly BindableProperty NavigateBackCommandProperty =
            BindableProperty.Create(nameof(NavigateBackCommand), typeof(ICommand), typeof(NewVeldafenHeaderGrid));

        public static readonly BindableProperty IsDeleteButtonVisibleProperty =
            BindableProperty.Create(nameof(IsDeleteButtonVisible), typeof(bool), typeof(NewVeldafenHeaderGrid), false);

        public static readonly BindableProperty DeleteCommandProperty =
            BindableProperty.Create(nameof(DeleteCommand), typeof(ICommand), typeof(NewVeldafenHeaderGrid));

        public static readonly BindableProperty IsRemoveButtonVisibleProperty =
            BindableProperty.Create(nameof(IsRemoveButtonVisible), typeof(bool), typeof(NewVeldafenHeaderGrid), false);

        /// <summary>
        /// Paired with IsRemoveButtonVisible above in the same way delete and close pair with their
        /// own flags.
        /// </summary>
        public static readonly BindableProperty RemoveGroupFromThemeCommandProperty =
            BindableProperty.Create(nameof(RemoveGroupFromThemeCommand), typeof(ICommand), typeof(NewVeldafenHeaderGrid));

        public static readonly BindableProperty CloseButtonIsVisibleProperty =
            BindableProperty.Create(nameof(CloseButtonIsVisible), typeof(bool), typeof(NewVeldafenHeaderGrid), false);

        public static readonly BindableProperty CloseCommandProperty =
            BindableProperty.Create(nameof(CloseCommand), typeof(ICommand), typeof(NewVeldafenHeaderGrid));

        public NewVeldafenHeaderGrid()
        {
            // RootGrid is a field that InitializeComponent fills in, so it must run before the
            // binding context below is set, or RootGrid would still be null.
            InitializeComponent();

            // The header's parts bind to these properties; the properties themselves bind to the
            // hosting page's view model.
            RootGrid.BindingContext = this;
        }

        /// <summary>
        /// Typed wrappers over the properties above; a value set from code and one arriving through
        /// a binding both pass through SetValue, so the header's parts see either.
        /// </summary>
        public string HeaderBindableTitle
        {
            get => (string)GetValue(HeaderBindableTitleProperty);
            set => SetValue(HeaderBindableTitleProperty, value);
        }

        public ImageSource HeaderBindableImage
        {
            get => (ImageSource)GetValue(HeaderBindableImageProperty);
            set => SetValue(HeaderBindableImageProperty, value);
        }

        public bool HeaderImageVisible
        {
            get => (bool)GetValue(HeaderImageVisibleProperty);
            set => SetValue(HeaderImageVisibleProperty, value);
        }

        public bool BackButtonIsVisible
        {
            get => (bool)GetValue(BackButtonIsVisibleProperty);
            set => SetValue(BackButtonIsVisibleProperty, value);
        }

        public ICommand NavigateBackCommand
        {
            get => (ICommand)GetValue(NavigateBackCommandProperty);
            set => SetValue(NavigateBackCommandProperty, value);
        }

        public bool IsDeleteButtonVisible
        {
            get => (bool)GetValue(IsDeleteButtonVisibleProperty);
            set => SetValue(IsDeleteButtonVisibleProperty, value);
        }

        public ICommand DeleteCommand
        {
            get => (ICommand)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        public bool IsRemoveButtonVisible
        {
            get => (bool)GetValue(IsRemoveButtonVisibleProperty);
            set => SetValue(IsRemoveButtonVisibleProperty, value);
        }

        public ICommand RemoveGroupFromThemeCommand
        {
            get => (ICommand)GetValue(RemoveGroupFromThemeCommandProperty);
            set => SetValue(RemoveGroupFromThemeCommandProperty, value);
        }

        public bool CloseButtonIsVisible
        {
            get => (bool)GetValue(CloseButtonIsVisibleProperty);
            set => SetValue(CloseButtonIsVisibleProperty, value);
        }

        public ICommand CloseCommand
        {
            get => (ICommand)GetValue(CloseCommandProperty);
            set => SetValue(CloseCommandProperty, value);
        }
    }
}
