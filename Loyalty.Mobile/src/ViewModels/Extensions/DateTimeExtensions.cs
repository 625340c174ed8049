/*
 * Date helpers that snap a DateTime to day or month boundaries, discarding the time of day.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime ToTheLastSecondOfTheDay(this DateTime dateTime)
        {
            // Midnight of the next day minus one second, so 14:20 on any day becomes 23:59:59 that
            // same day. Ticks within the final second are not covered.
            return dateTime.Date.AddDays(1).AddSeconds(-1);
        }

        public static DateTime ToTheFirstSecondOfTheDay(this DateTime dateTime)
        {
            return dateTime.Date;
        }

        public static DateTime ToTheBeginingOfTheMonth(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1, 0, 0, 0);
        }

        public static (DateTime StartRange, DateTime EndRange) GetMonthRange(this DateTime dateTime)
        {
            // The end is the month's last calendar day from DaysInMonth, at 23:59:59; a 30-day
            // month ends on day 30 at 23:59:59.
            return (new DateTime(dateTime.Year, dateTime.Month, 1), new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month)).ToTheLastSecondOfTheDay());
        }
    }
}
