/*
 * Opens the cheque behind a bonus entry, or shows an information alert when the item carries no
 * cheque. It accepts every item and reports order 2.
 */
using System;
using System.Threading.Tasks;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.Views.Infrastructure;

namespace Loyalty.Mobile.ViewModels.Bonuses
{
    public class BonusDetailHandler : IBonusDetailHandler
    {
        private IViewNavigation _viewNavigation;

        public int Order { get; } = 2;

        public BonusDetailHandler(IViewNavigation viewNavigation)
        {
            _viewNavigation = viewNavigation;
        }

        public bool IsHandlingAvailable(ITransactionItem item) => true;

        public virtual async Task HandleAsync(ITransactionItem item, Func<ChequeViewModel, bool> isChequeUpdatedFunc)
        {
            if (item is BonusViewModel bonusViewModel &&
                bonusViewModel.ChequeId.HasValue &&
                bonusViewModel.ChequeViewModel is ChequeViewModel chequeViewModel)
            {
                // The callback's bool result is ignored, and it runs before UpdateAsync, so it
                // sees the cheque as it was before the refresh.
                isChequeUpdatedFunc?.Invoke(chequeViewModel);
                await chequeViewModel.UpdateAsync();
                await _viewNavigation.NavigateOverAsync(chequeViewModel)
                    .ConfigureAwait(false);
            }
            else
            {
                // Reached for any item that is not a BonusViewModel, a bonus without ChequeId, or
                // one whose ChequeViewModel is null.
                _viewNavigation.DisplayAlert(
                    AppResources.Information, AppResources.ManualCorrection, AppResources.Ok);
            }
        }
    }
}
