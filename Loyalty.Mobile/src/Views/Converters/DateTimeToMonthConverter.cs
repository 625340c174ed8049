using System;
using System.Globalization;
using Loyalty.Mobile.Enums;

namespace Loyalty.Mobile.Views.Converters
{
    /// <summary>
    /// The month's name, with the year where it is not the current one.
    /// </summary>
    public class DateTimeToMonthConverter : ConverterBase<DateTimeToMonthConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
                return string.Empty;

            var month = ((Months)date.Month).ToString();
            return date.Year == DateTime.Today.Year ? month : $"{month} {date.Year}";
        }
    }
}
