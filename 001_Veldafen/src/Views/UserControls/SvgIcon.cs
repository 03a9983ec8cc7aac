using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    /// <summary>
    /// A frame showing one of the app's embedded SVG pictures, named by ResourceId (for example
    /// "Veldafen.Views.Resources.svg_groups.svg"); the frame holds an Image of that resource.
    /// </summary>
    public class SvgIcon : Frame
    {
        public static readonly BindableProperty ResourceIdProperty =
            BindableProperty.Create(nameof(ResourceId), typeof(string), typeof(SvgIcon), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SvgIcon)bindable).ShowPicture((string)newValue));

        private readonly Image _picture = new Image { Aspect = Aspect.AspectFit };

        public SvgIcon()
        {
            Padding = 0;
            HasShadow = false;
            BackgroundColor = Color.Transparent;
            Content = _picture;
        }

        public string ResourceId
        {
            get => (string)GetValue(ResourceIdProperty);
            set => SetValue(ResourceIdProperty, value);
        }

        private void ShowPicture(string resourceId)
        {
            _picture.Source = string.IsNullOrEmpty(resourceId)
                ? null
                : ImageSource.FromResource(resourceId, typeof(SvgIcon).Assembly);
        }
    }
}
