using System;
using System.Globalization;

namespace Loyalty.Mobile.Views.Converters
{
    /// <summary>
    /// True when the value reads the same as Value (false when Inverse); XAML gives Value as text.
    /// </summary>
    public class ValuesEqualConverter : ConverterBase<ValuesEqualConverter>
    {
        public object Value { get; set; }

        public bool Inverse { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => string.Equals(value?.ToString(), Value?.ToString()) != Inverse;
    }
}
