/*
 * Opens the detail view for a bonus transaction by handing the item to the first injected handler
 * that claims it. Handlers are sorted by their Order value in the constructor, so the
 * lowest-ordered handler whose IsHandlingAvailable returns true wins. The title and splash texts
 * come from resources.
 */
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Transactions;
using Loyalty.Mobile.Views.Infrastructure;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.ViewModels.Abstract;
using System;

namespace Loyalty.Mobile.ViewModels.BuysHistoryViewModels
{
	public class BonusesChapterViewModel : TransactionChapterViewModel
	{
		//----------  F I E L D S  ----------
		private IEnumerable<IBonusDetailHandler> _bonusDetailHandlers;

		//----------  C O N S T R U C T O R S  ----------
		public BonusesChapterViewModel
		(
			IViewNavigation viewNavigation,
			IEnumerable<IBonusDetailHandler> bonusDetailHandlers,
			BonusTransactionService bonusTransactionService
		)
			: base(viewNavigation, bonusTransactionService)
		{
			// OrderBy is deferred, so the sort runs again on each FirstOrDefault call. Handlers
			// with equal Order keep their injection order because OrderBy is stable.
			_bonusDetailHandlers = bonusDetailHandlers.OrderBy(x => x.Order);

			Title = AppResources.Bonuses;
			SplashHeader = AppResources.BonusesSplashHeader;
			SplashDescription = AppResources.BonusesSplashDescription;
		}

		//----------  F U N C T I O N S  ----------
		public override async Task GetChequeDetailsAsync(object parameter, Func<ChequeViewModel, bool> isChequeUpdatedFunc)
		{
			// Parameters that are not transaction items, or items no handler accepts, are ignored
			// silently with no alert.
			if (!(parameter is ITransactionItem item))
			{
				return;
			}
			var bonusDetailHandler = _bonusDetailHandlers.FirstOrDefault(x => x.IsHandlingAvailable(item));
			if (bonusDetailHandler is null)
			{
				return;
			}
			await bonusDetailHandler.HandleAsync(item, isChequeUpdatedFunc).ConfigureAwait(false);
		}
	}
}
