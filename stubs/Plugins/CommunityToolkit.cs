// Stand-in for Xamarin.CommunityToolkit's effects: the shadow and corner-radius attached properties
// that the XAML sets. The phone draws no native views, so they only hold their values.
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>A drop shadow under a view.</summary>
    public static class ShadowEffect
    {
        /// <summary>
        /// Unlike Xamarin.CommunityToolkit, where changing any of these properties adds the shadow
        /// effect to the view's Effects, none of them has a change callback here, so setting one
        /// only stores the value.
        /// </summary>
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(ShadowEffect), Color.Default);

        public static readonly BindableProperty OpacityProperty =
            BindableProperty.CreateAttached("Opacity", typeof(double), typeof(ShadowEffect), -1.0);

        public static readonly BindableProperty RadiusProperty =
            BindableProperty.CreateAttached("Radius", typeof(double), typeof(ShadowEffect), -1.0);

        public static readonly BindableProperty OffsetXProperty =
            BindableProperty.CreateAttached("OffsetX", typeof(double), typeof(ShadowEffect), 0.0);

        public static readonly BindableProperty OffsetYProperty =
            BindableProperty.CreateAttached("OffsetY", typeof(double), typeof(ShadowEffect), 0.0);

        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);

        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);

        public static double GetOpacity(BindableObject view) => (double)view.GetValue(OpacityProperty);

        public static void SetOpacity(BindableObject view, double value) => view.SetValue(OpacityProperty, value);

        public static double GetRadius(BindableObject view) => (double)view.GetValue(RadiusProperty);

        public static void SetRadius(BindableObject view, double value) => view.SetValue(RadiusProperty, value);

        public static double GetOffsetX(BindableObject view) => (double)view.GetValue(OffsetXProperty);

        public static void SetOffsetX(BindableObject view, double value) => view.SetValue(OffsetXProperty, value);

        public static double GetOffsetY(BindableObject view) => (double)view.GetValue(OffsetYProperty);

        public static void SetOffsetY(BindableObject view, double value) => view.SetValue(OffsetYProperty, value);
    }

    /// <summary>Rounded corners on a view.</summary>
    public static class CornerRadiusEffect
    {
        /// <summary>
        /// Likewise, no effect is added to the view when this is set.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(CornerRadius), typeof(CornerRadiusEffect), default(CornerRadius));

        public static CornerRadius GetCornerRadius(BindableObject view) => (CornerRadius)view.GetValue(CornerRadiusProperty);

        public static void SetCornerRadius(BindableObject view, CornerRadius value) => view.SetValue(CornerRadiusProperty, value);
    }
}
