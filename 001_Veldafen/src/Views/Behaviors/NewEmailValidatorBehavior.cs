/*
 * Turns an Entry into a live email check: each text change re-runs IsValidEmail and stores the
 * result in the read-only bindable IsValid property. The check rejects empty input, anything over
 * 254 characters and addresses ending in ".web". It then requires a regex match with a 250 ms
 * timeout. Finally it enforces the 64-character local part and the 63-character limit on each
 * domain label.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Veldafen.Services;
using Xamarin.Forms;

namespace Veldafen.Views.Behaviors
{
    public class NewEmailValidatorBehavior : Behavior<Entry>
    {
        /// <summary>
        /// IsValid is read-only for bindings; only this behavior sets it. It defaults to false, so
        /// an untouched Entry reads as invalid.
        /// </summary>
        private static readonly BindablePropertyKey IsValidPropertyKey =
            BindableProperty.CreateReadOnly(
                propertyName: "IsValid",
                returnType: typeof(bool),
                declaringType: typeof(NewEmailValidatorBehavior),
                defaultValue: false);

        public static readonly BindableProperty IsValidProperty =
            IsValidPropertyKey.BindableProperty;

        private const string EMAIL_REGEX =
             @"^[-!#$%&'*+\/0-9=?A-Z^_a-z{|}~](\.?[-!#$%&'*+\/0-9=?A-Z^_a-z`{|}~])*@[a-zA-Z0-9](-?\.?[a-zA-Z0-9])*\.[a-zA-Z](-?[a-zA-Z0-9])+$";

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            private set => SetValue(IsValidPropertyKey, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            bindable.TextChanged += HandleTextChanged;
        }

        void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            // The null-conditional e?.NewTextValue lets the array be built even when e is null. On
            // a null, the handler returns and IsValid keeps its previous value.
            if (Utilities.ContainsNullValues(new object[] { sender, e, e?.NewTextValue }))
                return;

            IsValid = IsValidEmail(e.NewTextValue);
        }

        /// <summary>
        /// MS Dev Docs: https://docs.microsoft.com/en-us/dotnet/standard/base-types/how-to-verify-that-strings-are-in-valid-email-format
        /// MS Dev SNIP - https://docs.microsoft.com/en-us/dotnet/standard/base-types/how-to-verify-that-strings-are-in-valid-email-format#example-snipped
        /// </summary>
        internal static bool IsValidEmail(string emailAddress)
        {
            if (string.IsNullOrEmpty(emailAddress) || emailAddress.Length > 254 || emailAddress.EndsWith(".web"))
            {
                return false;
            }

            // If matching takes longer than 250 ms, Regex.IsMatch throws
            // RegexMatchTimeoutException instead of returning false.
            if (!Regex.IsMatch(input: emailAddress,
                 pattern: EMAIL_REGEX,
                 options: RegexOptions.IgnoreCase,
                 matchTimeout: TimeSpan.FromMilliseconds(250)))
            {
                return false;
            }

            string[] addressParts = emailAddress.Split('@');

            /*
               64-character limit on the local part (the chars preceding the @ character )
               253-character limit on the domain part (the chars after the @ char).
               Each label within the domain must be limited to 63 characters.
               254-character limit on the entire email address.
             */
            if (addressParts[0].Length > 64)
            {
                return false;
            }

            string[] stringParts = addressParts[1].Split('.');

            // Counts domain labels over 63 characters. "b.co" gives the labels "b" and "co", so
            // the count is 0 and the address is accepted.
            int count = stringParts.Count(part => part.Length > 63);

            return count <= 0;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= HandleTextChanged;
        }
    }
}
