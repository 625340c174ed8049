using System;
using System.Globalization;

namespace Loyalty.Mobile.Views.Converters
{
    /// <summary>
    /// Capitalises the first character of a text; other values pass through.
    /// </summary>
    public class FirstCharIsUpperCaseConverter : ConverterBase<FirstCharIsUpperCaseConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is string text && text.Length > 0 ? char.ToUpper(text[0]) + text.Substring(1) : value;
    }
}
