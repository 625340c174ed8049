using System;
using System.Globalization;

namespace Loyalty.Mobile.Views.Converters
{
    /// <summary>
    /// True when the bound number is at least MinValue.
    /// </summary>
    public class IntToVisibleConverter : ConverterBase<IntToVisibleConverter>
    {
        public int MinValue { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is int number && number >= MinValue;
    }
}
