using System;
using System.Globalization;

namespace Loyalty.Mobile.Views.Converters
{
    /// <summary>
    /// Shows an optional whole number as text; empty or non-numeric text goes back as null.
    /// </summary>
    public class StringToNullableIntConverter : ConverterBase<StringToNullableIntConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is int number ? number.ToString(culture) : string.Empty;

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => int.TryParse(value as string, NumberStyles.Integer, culture, out var number) ? number : (int?)null;
    }
}
