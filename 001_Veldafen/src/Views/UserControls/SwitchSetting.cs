/*
 * Builds a settings row in code: a label bound to Text and a switch bound two ways to Switch. Both
 * bindings use the row itself as their source, so they keep working whatever BindingContext the
 * row inherits from the page.
 */
using Xamarin.Forms;

namespace Veldafen.Views.UserControls
{
    /// <summary>
    /// A settings row with a label (Text) and a switch whose state is Switch (two-way).
    /// </summary>
    public class SwitchSetting : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SwitchSetting), string.Empty);

        /// <summary>
        /// TwoWay by default, so a page that binds Switch to its view model gets the user's flips
        /// written back without naming a mode.
        /// </summary>
        public static readonly BindableProperty SwitchProperty =
            BindableProperty.Create(nameof(Switch), typeof(bool), typeof(SwitchSetting), false, BindingMode.TwoWay);

        public SwitchSetting()
        {
            var label = new Label
            {
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));

            var toggle = new Switch { VerticalOptions = LayoutOptions.Center };
            // The full name Xamarin.Forms.Switch is needed here because inside this class the
            // plain name Switch refers to the bool property.
            toggle.SetBinding(Xamarin.Forms.Switch.IsToggledProperty, new Binding(nameof(Switch), BindingMode.TwoWay, source: this));

            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(20, 10),
                Children = { label, toggle }
            };
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Starts false; because the row's own toggle is bound to it, setting Switch in code moves
        /// the toggle, and a flip by the user updates Switch.
        /// </summary>
        public bool Switch
        {
            get => (bool)GetValue(SwitchProperty);
            set => SetValue(SwitchProperty, value);
        }
    }
}
