/*
 * Marks an Entry as valid once its text holds at least one non-whitespace character. It updates
 * the bindable IsValid on every text change. It also exposes read-only bindable colours for the
 * invalid and valid states, red and white by default.
 */
using Xamarin.Forms;

namespace Veldafen.Views.Behaviors
{
    public class RequiredFieldValidatorBehavior : Behavior<Entry>
    {
        /// <summary>
        /// IsValid defaults to false and is only recomputed on a text change. An Entry that starts
        /// with text still reads as invalid until that text is edited.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(
                propertyName: "IsValid",
                returnType: typeof(bool),
                declaringType: typeof(RequiredFieldValidatorBehavior),
                defaultValue: false);

        public static readonly BindableProperty IsValidProperty =
            IsValidPropertyKey.BindableProperty;

        /// <summary>
        /// Read-only bindable property with a private setter, so bindings can read the colour but
        /// not change it; its default is red.
        /// </summary>
        private static readonly BindablePropertyKey InvalidTextColorPropertyKey =
            BindableProperty.CreateReadOnly(
                propertyName: "InvalidTextColor",
                returnType: typeof(Color),
                declaringType: typeof(RequiredFieldValidatorBehavior),
                defaultValue: Color.Red);

        public static readonly BindableProperty InvalidTextColorProperty =
            InvalidTextColorPropertyKey.BindableProperty;

        /// <summary>
        /// Same read-only pattern for the valid-state colour, which defaults to white.
        /// </summary>
        private static readonly BindablePropertyKey ValidTextColorPropertyKey =
            BindableProperty.CreateReadOnly(
                propertyName: "ValidTextColor",
                returnType: typeof(Color),
                declaringType: typeof(RequiredFieldValidatorBehavior),
                defaultValue: Color.White);

        public static readonly BindableProperty ValidTextColorProperty =
            ValidTextColorPropertyKey.BindableProperty;

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            // Unlike the colours, this setter is public, so code holding the behavior can override
            // the computed value until the next text change.
            set { SetValue(IsValidPropertyKey, value); }
        }

        public Color InvalidTextColor
        {
            get { return (Color)GetValue(InvalidTextColorProperty); }
            private set { SetValue(InvalidTextColorPropertyKey, value); }
        }

        public Color ValidTextColor
        {
            get { return (Color)GetValue(ValidTextColorProperty); }
            private set { SetValue(ValidTextColorPropertyKey, value); }
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += bindable_TextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= bindable_TextChanged;
        }

        void bindable_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Whitespace-only text counts as empty, so "   " gives false, while " a " gives true.
            IsValid = !string.IsNullOrWhiteSpace(e.NewTextValue);
        }
    }
}
