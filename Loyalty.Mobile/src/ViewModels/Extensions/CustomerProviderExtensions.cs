/*
 * Builds a demo account phone number from the provider's prefix and country code, padded with
 * zeros.
 */
using Loyalty.Mobile.Providers;
using System;
using System.Linq;
using System.Text;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.ViewModels.Extensions
{
    public static class CustomerProviderExtensions
    {
        public static string GetDemoAccountPhoneNumber(this ICustomerProvider customerProvider)
        {
            var demoPhoneNumber = new StringBuilder($"{customerProvider.PhoneNumberPrefix}{customerProvider.PhoneCountryCode}");
            // Appends one zero per digit of area code plus number; for example, lengths 3 and 7
            // append ten zeros.
            Enumerable.Range(0, customerProvider.PhoneAreaCodeLength + customerProvider.PhoneNumberLength).ForEach(x => demoPhoneNumber.Append("0"));
            return demoPhoneNumber.ToString();
        }
    }
}
