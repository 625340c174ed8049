/*
 * An Entry that reformats its own text whenever the text or the customer provider changes. Format
 * keeps only the digits, strips a leading country code, and cuts the rest to area-code plus number
 * length. It then writes the code and digits to StringValue, sets IsValid, and rewrites Text as
 * prefix, code and digit groups. Rewriting Text raises TextChanged again, but that pass produces
 * the same text and stops. A value that reaches StringValue goes through Show, which puts it into
 * Text and so through Format.
 */
using System;
using System.Linq;
using Loyalty.Mobile.Providers;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    /// <summary>
    /// A phone entry: shows the prefix and country code of the customer followed by the typed
    /// digits in groups, reports the country code and digits as StringValue (and shows a number
    /// bound to it), and IsValid once as many digits as area code and number need are typed.
    /// </summary>
    public class PhoneEntry : Entry, IDisposable
    {
        /// <summary>
        /// The callback runs on every change, including the ones Format makes itself. Show then
        /// compares digits, so those changes leave Text alone unless the digits differ.
        /// </summary>
        public static readonly BindableProperty StringValueProperty = BindableProperty.Create(
            nameof(StringValue), typeof(string), typeof(PhoneEntry), null, BindingMode.OneWayToSource,
            propertyChanged: (bindable, oldValue, newValue) => ((PhoneEntry)bindable).Show((string)newValue));
        public static readonly BindableProperty IsValidProperty = BindableProperty.Create(
            nameof(IsValid), typeof(bool), typeof(PhoneEntry), false, BindingMode.OneWayToSource);
        /// <summary>
        /// Text typed or shown before the provider arrives is formatted as soon as the provider is
        /// set.
        /// </summary>
        public static readonly BindableProperty CustomerProviderProperty = BindableProperty.Create(
            nameof(CustomerProvider), typeof(ICustomerProvider), typeof(PhoneEntry), null,
            propertyChanged: (bindable, oldValue, newValue) => ((PhoneEntry)bindable).Format());

        public string StringValue { get => (string)GetValue(StringValueProperty); set => SetValue(StringValueProperty, value); }
        public bool IsValid { get => (bool)GetValue(IsValidProperty); set => SetValue(IsValidProperty, value); }
        public ICustomerProvider CustomerProvider { get => (ICustomerProvider)GetValue(CustomerProviderProperty); set => SetValue(CustomerProviderProperty, value); }

        public PhoneEntry()
        {
            TextChanged += PhoneEntry_TextChanged;
        }

        private void PhoneEntry_TextChanged(object sender, TextChangedEventArgs e) => Format();

        /// <summary>A number bound in (the profile's phone) is shown as if typed.</summary>
        private void Show(string value)
        {
            // Equal digits mean the number is already shown, and setting Text again would only
            // re-run Format.
            if (value != null && value != new string((Text ?? string.Empty).Where(char.IsDigit).ToArray()))
                Text = value;
        }

        private void Format()
        {
            var provider = CustomerProvider;
            // Without a provider the text stays as typed, and StringValue and IsValid keep their
            // values.
            if (provider == null)
                return;

            var code = provider.PhoneCountryCode.ToString();
            var length = provider.PhoneAreaCodeLength + provider.PhoneNumberLength;
            var digits = new string((Text ?? string.Empty).Where(char.IsDigit).ToArray());
            // The code is already shown at the front of the text, so stripping it here stops it
            // from being counted as part of the number on each reformat.
            if (digits.StartsWith(code))
                digits = digits.Substring(code.Length);
            // Extra digits are dropped, so typing beyond the full length changes nothing.
            digits = digits.Substring(0, Math.Min(digits.Length, length));

            // The floor of 1 keeps a zero or negative group length from dividing by zero; the
            // digits then come out one per group.
            var groupLength = Math.Max(provider.PhoneNumberGroupLength, 1);
            // This is rounded-up division. For example, 10 digits in groups of 3 give (10 + 2) / 3
            // = 4 groups: "111", "222", "333", "4".
            var groups = Enumerable.Range(0, (digits.Length + groupLength - 1) / groupLength)
                .Select(i => digits.Substring(i * groupLength, Math.Min(groupLength, digits.Length - i * groupLength)));
            // With prefix "+", code 7, separator "-" and digits "1112223334", the text becomes "+7
            // 111-222-333-4".
            var text = $"{provider.PhoneNumberPrefix}{code} {string.Join(provider.PhoneNumberDigitsSeparator, groups)}";

            StringValue = code + digits;
            // The number is valid only at exactly the full length, which the cut above makes the
            // maximum.
            IsValid = digits.Length == length;
            // Writing only on a difference is what ends the TextChanged → Format loop.
            if (Text != text)
                Text = text;
        }

        /// <summary>
        /// This undoes the constructor's subscription and drops the bindings, so the entry stops
        /// writing back to its sources.
        /// </summary>
        public void Dispose()
        {
            TextChanged -= PhoneEntry_TextChanged;
            RemoveBinding(StringValueProperty);
            RemoveBinding(IsValidProperty);
            RemoveBinding(CustomerProviderProperty);
        }
    }
}
