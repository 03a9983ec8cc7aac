using Xamarin.Forms;

namespace Veldafen.Views.CustomRenderers
{
    /// <summary>
    /// A ScrollView whose scrolling can be switched off; the platform renderer stops taking
    /// touches while IsScrollingEnabled is false.
    /// </summary>
    public class CustomScrollView : ScrollView
    {
        public static readonly BindableProperty IsScrollingEnabledProperty =
            BindableProperty.Create(nameof(IsScrollingEnabled), typeof(bool), typeof(CustomScrollView), true);

        public bool IsScrollingEnabled
        {
            get => (bool)GetValue(IsScrollingEnabledProperty);
            set => SetValue(IsScrollingEnabledProperty, value);
        }
    }
}
