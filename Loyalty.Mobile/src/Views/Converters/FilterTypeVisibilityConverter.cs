using System;
using System.Globalization;
using Loyalty.Mobile.Views.Enums;

namespace Loyalty.Mobile.Views.Converters
{
    /// <summary>
    /// True while the bound filter type is the one this converter stands for.
    /// </summary>
    public class FilterTypeVisibilityConverter : ConverterBase<FilterTypeVisibilityConverter>
    {
        public FilterType FilterType { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is FilterType filterType && filterType == FilterType;
    }
}
