using Veldafen.Views.Resources.Languages;
using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    /// <summary>
    /// A dimmed overlay with a spinner and a line of text, laid over a page while it is busy.
    /// Show it with IsVisible; Text defaults to the generic busy text.
    /// </summary>
    public class ModalBusyControlView : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ModalBusyControlView), AppResources.ModalBusyControlView_Default_Text);

        public ModalBusyControlView()
        {
            IsVisible = false;
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.6);

            var label = new Label
            {
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center
            };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            var spinner = new ActivityIndicator { Color = Color.White };
            spinner.SetBinding(ActivityIndicator.IsRunningProperty, new Binding(nameof(IsVisible), source: this));

            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Children = { spinner, label }
            };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }
    }
}
