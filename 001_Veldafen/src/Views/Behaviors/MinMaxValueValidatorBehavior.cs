/*
 * On each text change it parses the Entry's text as an int and sets IsValid when parsing succeeds
 * and the value lies in the inclusive range MinValue to MaxValue, then colours the text to match.
 * The defaults, int.MinValue and int.MaxValue, make any parsable int valid until bounds are set.
 * Nothing is checked at attach, so IsValid stays false and the colour stays unchanged until the
 * first edit.
 */
using Xamarin.Forms;

namespace Veldafen.Views.Behaviors
{
    /// <summary>
    /// Sets IsValid while an Entry holds a whole number from MinValue to MaxValue, and shows the
    /// text in ValidTextColor or ErrorTextColor. IsValid starts false.
    /// </summary>
    public class MinMaxValueValidatorBehavior : Behavior<Entry>
    {
        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(MinMaxValueValidatorBehavior), false);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public static readonly BindableProperty MinValueProperty =
            BindableProperty.Create(nameof(MinValue), typeof(int), typeof(MinMaxValueValidatorBehavior), int.MinValue);

        public static readonly BindableProperty MaxValueProperty =
            BindableProperty.Create(nameof(MaxValue), typeof(int), typeof(MinMaxValueValidatorBehavior), int.MaxValue);

        /// <summary>
        /// A subclass can set ValidTextColor in its constructor, which makes that the instance
        /// value.
        /// </summary>
        public static readonly BindableProperty ValidTextColorProperty =
            BindableProperty.Create(nameof(ValidTextColor), typeof(Color), typeof(MinMaxValueValidatorBehavior), Color.White);

        public static readonly BindableProperty ErrorTextColorProperty =
            BindableProperty.Create(nameof(ErrorTextColor), typeof(Color), typeof(MinMaxValueValidatorBehavior), Color.Red);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            private set => SetValue(IsValidPropertyKey, value);
        }

        public int MinValue
        {
            get => (int)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public int MaxValue
        {
            get => (int)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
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
            // Both bounds are inclusive: with MinValue 1 and MaxValue 100, "1" and "100" pass,
            // while "0" and "101" fail. Text such as "abc" fails at TryParse before the range is
            // read. If MinValue is above MaxValue, no value passes.
            IsValid = int.TryParse(e.NewTextValue, out var value) && value >= MinValue && value <= MaxValue;
            ((Entry)sender).TextColor = IsValid ? ValidTextColor : ErrorTextColor;
        }
    }
}
