/*
 * Gives true only for a boxed double above zero; NaN, zero, negatives, null and other types give
 * false.
 */
using System;
using System.Globalization;

namespace Loyalty.Mobile.Views.Converters
{
    public class DoubleMoreThanZeroConverter : ConverterBase<DoubleMoreThanZeroConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is double number && number > 0;
    }
}
