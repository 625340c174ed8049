using System;
using System.Globalization;

namespace Loyalty.Mobile.Views.Converters
{
    /// <summary>
    /// A date as day.month.year; no date gives an empty text.
    /// </summary>
    public class DateToStringConverter : ConverterBase<DateToStringConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is DateTime date ? date.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) : string.Empty;
    }
}
