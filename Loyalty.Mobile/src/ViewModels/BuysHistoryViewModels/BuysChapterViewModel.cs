/*
 * Opens a purchase cheque. Only a ChequeViewModel that has an Id is accepted; any other parameter
 * shows an unavailable-cheque alert instead. For a valid cheque it calls the caller's callback,
 * refreshes the cheque and then navigates to it. Reports are enabled for this chapter.
 */
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Transactions;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.Views.Infrastructure;
using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.BuysHistoryViewModels
{
	public class BuysChapterViewModel : TransactionChapterViewModel, IChapter
	{
		//----------  C O N S T R U C T O R S  ----------
		public BuysChapterViewModel(IViewNavigation viewNavigation, BuyTransactionService buyTransactionService) : base(viewNavigation, buyTransactionService)
		{
			Title = AppResources.Buys;

			SplashHeader = AppResources.BuySplashHeader;

			SplashDescription = AppResources.BuySplashDescription;

			ReportEnabled = true;
		}

		//----------  F U N C T I O N S  ----------
		public override async Task GetChequeDetailsAsync(object parameter, Func<ChequeViewModel, bool> isChequeUpdatedFunc)
		{
			if(!(parameter is ChequeViewModel cheque) || !cheque.Id.HasValue)
			{
				_viewNavigation.DisplayAlert(AppResources.Warning, AppResources.ChequeIsUnavailable, AppResources.Ok);
				return;
			}
			// The callback runs before the refresh, and its return value is ignored. A null
			// callback is skipped.
			isChequeUpdatedFunc?.Invoke(cheque);
			await cheque.UpdateAsync();
			await _viewNavigation.NavigateOverAsync(cheque).ConfigureAwait(false);
		}
	}
}
