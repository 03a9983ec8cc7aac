// Stand-in for XFGloss' SwitchGloss: the switch track and thumb colours that the XAML sets on a
// Switch. The phone draws no native switch, so they only hold their values.
using Xamarin.Forms;

namespace XFGloss
{
    public static class SwitchGloss
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(SwitchGloss), Color.Default);

        public static readonly BindableProperty OnTintColorProperty =
            BindableProperty.CreateAttached("OnTintColor", typeof(Color), typeof(SwitchGloss), Color.Default);

        public static readonly BindableProperty ThumbTintColorProperty =
            BindableProperty.CreateAttached("ThumbTintColor", typeof(Color), typeof(SwitchGloss), Color.Default);

        public static readonly BindableProperty ThumbOnTintColorProperty =
            BindableProperty.CreateAttached("ThumbOnTintColor", typeof(Color), typeof(SwitchGloss), Color.Default);

        public static Color GetTintColor(BindableObject bindable) => (Color)bindable.GetValue(TintColorProperty);

        public static void SetTintColor(BindableObject bindable, Color value) => bindable.SetValue(TintColorProperty, value);

        public static Color GetOnTintColor(BindableObject bindable) => (Color)bindable.GetValue(OnTintColorProperty);

        public static void SetOnTintColor(BindableObject bindable, Color value) => bindable.SetValue(OnTintColorProperty, value);

        public static Color GetThumbTintColor(BindableObject bindable) => (Color)bindable.GetValue(ThumbTintColorProperty);

        public static void SetThumbTintColor(BindableObject bindable, Color value) => bindable.SetValue(ThumbTintColorProperty, value);

        public static Color GetThumbOnTintColor(BindableObject bindable) => (Color)bindable.GetValue(ThumbOnTintColorProperty);

        public static void SetThumbOnTintColor(BindableObject bindable, Color value) => bindable.SetValue(ThumbOnTintColorProperty, value);
    }
}
