using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    /// <summary>
    /// A frame showing one of the app's embedded SVG pictures, named by ResourceId (for example
    /// "Veldafen.Views.Resources.svg_groups.svg"). It shows the picture's name, the part of the
    /// id between the folder and ".svg".
    /// </summary>
    public class SvgIcon : Frame
    {
        public static readonly BindableProperty ResourceIdProperty =
            BindableProperty.Create(nameof(ResourceId), typeof(string), typeof(SvgIcon), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SvgIcon)bindable)._nameLabel.Text = PictureName((string)newValue));

        private readonly Label _nameLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Center,
            VerticalOptions = LayoutOptions.Center
        };

        public SvgIcon()
        {
            Padding = 0;
            HasShadow = false;
            BackgroundColor = Color.Transparent;
            Content = _nameLabel;
        }

        public string ResourceId
        {
            get => (string)GetValue(ResourceIdProperty);
            set => SetValue(ResourceIdProperty, value);
        }

        private static string PictureName(string resourceId)
        {
            if (string.IsNullOrEmpty(resourceId))
            {
                return string.Empty;
            }

            var name = resourceId.EndsWith(".svg") ? resourceId.Substring(0, resourceId.Length - 4) : resourceId;
            return name.Substring(name.LastIndexOf('.') + 1);
        }
    }
}
