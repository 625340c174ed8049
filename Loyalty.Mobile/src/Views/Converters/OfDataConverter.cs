using System;
using System.Globalization;

namespace Loyalty.Mobile.Views.Converters
{
    /// <summary>
    /// Shows a date as dd.MM.yyyy, with the time when IsTimeAvailable; other values pass through.
    /// </summary>
    public class OfDataConverter : ConverterBase<OfDataConverter>
    {
        public bool IsTimeAvailable { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DateTime date ? date.ToString(IsTimeAvailable ? "dd.MM.yyyy HH:mm" : "dd.MM.yyyy") : value;
    }
}
