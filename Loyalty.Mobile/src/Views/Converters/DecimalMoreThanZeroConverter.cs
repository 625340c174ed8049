/*
 * Gives true only for a boxed decimal above zero; null, zero, negatives and other types give
 * false.
 */
using System;
using System.Globalization;

namespace Loyalty.Mobile.Views.Converters
{
    public class DecimalMoreThanZeroConverter : ConverterBase<DecimalMoreThanZeroConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is decimal number && number > 0;
    }
}
