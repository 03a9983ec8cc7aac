/*
 * Checks the Entry's text on each change with IsValidIpAddress, which is static and internal and
 * can be called without a behaviour instance.
 */
using System.Linq;
using Xamarin.Forms;

namespace Veldafen.Views.Behaviors
{
    /// <summary>
    /// Sets IsValid while an Entry holds an IPv4 address in dotted form: four numbers from 0 to
    /// 255, for example "192.168.1.20". IsValid starts false.
    /// </summary>
    public class IpAddressValidatorBehavior : Behavior<Entry>
    {
        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(nameof(IsValid), typeof(bool), typeof(IpAddressValidatorBehavior), false);

        public static readonly BindableProperty IsValidProperty = IsValidPropertyKey.BindableProperty;

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            private set => SetValue(IsValidPropertyKey, value);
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
            IsValid = IsValidIpAddress(e.NewTextValue);
        }

        internal static bool IsValidIpAddress(string text)
        {
            var parts = text?.Split('.');
            return parts != null && parts.Length == 4 &&
                   parts.All(part => part.Length > 0 && part.Length <= 3 && part.All(char.IsDigit) && int.Parse(part) <= 255);
        }
    }
}
