/*
 * Validates on every text change: IsValid takes the result of int.TryParse on the new text, and
 * the Entry's TextColor is then set from it, so colour and IsValid agree after each edit. Nothing
 * is checked at attach, so the starting text keeps its colour until the first change.
 */
using Xamarin.Forms;

namespace Veldafen.Views.Behaviors
{
    /// <summary>
    /// Sets IsValid while an Entry holds a whole number, and shows the text in ValidTextColor or
    /// ErrorTextColor. IsValid starts false.
    /// </summary>
    public class IntegerValidatorBehavior : Behavior<Entry>
    {
        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(IntegerValidatorBehavior), false);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        /// <summary>
        /// White is the default valid colour and can be overridden per instance.
        /// </summary>
        public static readonly BindableProperty ValidTextColorProperty =
            BindableProperty.Create(nameof(ValidTextColor), typeof(Color), typeof(IntegerValidatorBehavior), Color.White);

        public static readonly BindableProperty ErrorTextColorProperty =
            BindableProperty.Create(nameof(ErrorTextColor), typeof(Color), typeof(IntegerValidatorBehavior), Color.Red);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            private set => SetValue(IsValidPropertyKey, value);
        }

        public Color ValidTextColor
        {
            get => (Color)GetValue(ValidTextColorProperty);
            set => SetValue(ValidTextColorProperty, value);
        }

        public Color ErrorTextColor
        {
            get => (Color)GetValue(ErrorTextColorProperty);
            set => SetValue(ErrorTextColorProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // int.TryParse uses the current culture and allows surrounding whitespace and a
            // leading sign. Empty, null or decimal text, or a value beyond int range such as
            // "2147483648", gives false.
            IsValid = int.TryParse(e.NewTextValue, out _);
            ((Entry)sender).TextColor = IsValid ? ValidTextColor : ErrorTextColor;
        }
    }
}
