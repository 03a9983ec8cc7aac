/*
 * Recomputes IsValid on every text change of the attached Entry by calling
 * NewEmailValidatorBehavior.IsValidEmail, so both behaviours share one check.
 */
using Xamarin.Forms;

namespace Veldafen.Views.Behaviors
{
    /// <summary>
    /// Sets IsValid while an Entry holds a well-formed e-mail address, by the same rules as
    /// NewEmailValidatorBehavior. IsValid starts false.
    /// </summary>
    public class EmailValidatorBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Read-only key: only this class can set IsValid, while bindings and XAML read it through
        /// IsValidProperty.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(EmailValidatorBehavior), false);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            private set => SetValue(IsValidPropertyKey, value);
        }

        /// <summary>
        /// Nothing is checked at attach, so text already in the Entry leaves IsValid false until
        /// the text changes.
        /// </summary>
        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            // Removing the handler stops a detached Entry from updating IsValid.
            bindable.TextChanged -= OnTextChanged;
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            IsValid = NewEmailValidatorBehavior.IsValidEmail(e.NewTextValue);
        }
    }
}
