using System;
using System.Globalization;

namespace Loyalty.Mobile.Views.Converters
{
    /// <summary>
    /// True when the value is of Type (false when IsNegative).
    /// </summary>
    public class OfTypeToBoolConverter : ConverterBase<OfTypeToBoolConverter>
    {
        public Type Type { get; set; }

        public bool IsNegative { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => Type != null && Type.IsInstanceOfType(value) != IsNegative;
    }
}
