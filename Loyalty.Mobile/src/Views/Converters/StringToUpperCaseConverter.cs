/*
 * Upper-cases a string with ToUpper under current-culture rules; null and non-string values pass
 * through unchanged.
 */
using System;
using System.Globalization;

namespace Loyalty.Mobile.Views.Converters
{
    public class StringToUpperCaseConverter : ConverterBase<StringToUpperCaseConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is string text ? text.ToUpper() : value;
    }
}
