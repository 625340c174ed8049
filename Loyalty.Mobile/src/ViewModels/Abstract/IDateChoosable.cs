/*
 * Date picker with minimum and maximum bounds and a nullable current date.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IDateChoosable : IChoosable<DateTime>
    {
        DateTime MinDate { get; }
        DateTime MaxDate { get; }
        DateTime? DateValue { get; }
    }
}
