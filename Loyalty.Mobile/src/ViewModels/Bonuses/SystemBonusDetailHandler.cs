/*
 * Detail handler for system bonuses. IsHandlingAvailable accepts an item only when it is an
 * ISystemBonus with at least one of ValidationDate or ValidDateTime set. HandleAsync then shows an
 * alert with the bonus amount and the available date range, formatted as dd.MM.yy. The alert is
 * not awaited, and the method returns a completed task.
 */
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.Views.Infrastructure;
using System;
using System.Text;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public class SystemBonusDetailHandler : IBonusDetailHandler
    {
        #region Private

        private IViewNavigation _viewNavigation;

        #endregion Private

        #region Public

        /// <summary>
        /// Fixed ordering value of 1, exposed through IBonusDetailHandler.
        /// </summary>
        public int Order { get; } = 1;

        #endregion Public

        #region ctor

        public SystemBonusDetailHandler(IViewNavigation viewNavigation) => _viewNavigation = viewNavigation;

        #endregion ctor

        /// <summary>
        /// Returns false for any non-system item. For a system bonus, it returns true when either
        /// date has a value, because an entry with neither date would have nothing to show.
        /// </summary>
        public bool IsHandlingAvailable(ITransactionItem item)
        {
            if (item is ISystemBonus b)
                return ((BonusViewModel)b).ValidationDate.HasValue || ((BonusViewModel)b).ValidDateTime.HasValue;

            return false;
        }

        public Task HandleAsync(ITransactionItem item, Func<ChequeViewModel, bool> isChequeUpdatedFunc)
        {
            // Both patterns must match, since the text below reads BonusViewModel members. Any
            // other item leaves silently with a completed task.
            if (!(item is ISystemBonus b && b is BonusViewModel bv))
                return Task.CompletedTask;

            // The date text takes the form "From dd.MM.yy Till dd.MM.yy" using the localized From
            // and Till words. If only the end date is set, it becomes just "Till dd.MM.yy".
            var dates = new StringBuilder();
            if (bv.ValidationDate != null)
                dates.Append($"{AppResources.From} {bv.ValidationDate.Value:dd.MM.yy}");

            if (bv.ValidDateTime != null)
            {
                // A separating space is added only when the start date was written, so the text
                // never begins with a space.
                if (dates.Length > 0)
                    dates.Append(" ");

                dates.Append($"{AppResources.Till} {bv.ValidDateTime.Value:dd.MM.yy}");
            }

            // The message combines the bonus amount, the lower-cased short bonus word, the
            // lower-cased "available" word and the date text.
            _viewNavigation.DisplayAlert(AppResources.Information, $"{bv.Bonuses} {AppResources.BonusShort.ToLowerInvariant()} {AppResources.Available.ToLowerInvariant()} {dates}", AppResources.Ok);
            
            return Task.CompletedTask;
        }
    }
}
