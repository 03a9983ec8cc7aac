// Stand-in for Xamarin.Forms.DebugRainbows: the IsDebug switch that App.xaml's page style sets
// (to False); the phone draws no debug colours, so it only holds its value.
namespace Xamarin.Forms.DebugRainbows
{
    public static class DebugRainbow
    {
        public static readonly BindableProperty IsDebugProperty =
            BindableProperty.CreateAttached("IsDebug", typeof(bool), typeof(DebugRainbow), false);

        public static bool GetIsDebug(BindableObject bindable) => (bool)bindable.GetValue(IsDebugProperty);

        public static void SetIsDebug(BindableObject bindable, bool value) => bindable.SetValue(IsDebugProperty, value);
    }
}
