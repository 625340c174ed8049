/*
 * Returns true once the apply time plus delayDays falls strictly before the current time. A
 * negative delayDays moves the limit earlier.
 */
using System;

namespace Loyalty.Mobile.Extensions
{
    public static class DateTimeExtensions
    {
        public static bool GetChangeBlocked(this DateTime applyDateTime, DateTime currentDateTime, int delayDays)
        {
            applyDateTime = applyDateTime.AddDays(delayDays);
            return applyDateTime < currentDateTime;
        }
    }
}
