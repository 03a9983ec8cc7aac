using Xamarin.Forms;

namespace Veldafen.Views.Behaviors
{
    /// <summary>
    /// Keeps an Entry's text at most MaxLength characters long, cutting off what is typed beyond
    /// it, and sets IsValid while the length is between MinLength and MaxLength. IsValid starts
    /// false.
    /// </summary>
    public class MinMaxLengthValidatorBehavior : Behavior<Entry>
    {
        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(MinMaxLengthValidatorBehavior), false);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public static readonly BindableProperty MinLengthProperty =
            BindableProperty.Create(nameof(MinLength), typeof(int), typeof(MinMaxLengthValidatorBehavior), 0);

        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(MinMaxLengthValidatorBehavior), int.MaxValue);

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            private set => SetValue(IsValidPropertyKey, value);
        }

        public int MinLength
        {
            get => (int)GetValue(MinLengthProperty);
            set => SetValue(MinLengthProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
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
            var text = e.NewTextValue ?? string.Empty;
            if (text.Length > MaxLength)
            {
                // Setting the shorter text raises TextChanged again, which sets IsValid.
                ((Entry)sender).Text = text.Substring(0, MaxLength);
                return;
            }

            IsValid = text.Length >= MinLength;
        }
    }
}
