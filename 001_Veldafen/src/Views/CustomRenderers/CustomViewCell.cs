using Xamarin.Forms;

namespace Veldafen.Views.CustomRenderers
{
    /// <summary>
    /// A ViewCell whose background while selected is set by SelectedBackgroundColor; the
    /// platform's cell renderer reads it.
    /// </summary>
    public class CustomViewCell : ViewCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(CustomViewCell), Color.Default);

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }
    }
}
