/*
 * Base for a purchase-history chapter that passes period, month, next-group and report queries
 * straight to an injected ITransactionService. Opening cheque details is left to subclasses. The
 * chapter keeps no transaction data itself, and SetApplyedCard changes the service's CardId for
 * later calls.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views.Infrastructure;
using Loyalty.Mobile.ViewModels.Buys;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.BuysHistoryViewModels
{
    public abstract class TransactionChapterViewModel : ITransactionChapter
    {
        protected IViewNavigation _viewNavigation;
        /// <summary>
        /// Per-month requested state and report caching sit behind this service, not in the
        /// chapter.
        /// </summary>
        private ITransactionService _transactionService;

        public string Title { get; protected set; }
        public virtual string SplashHeader { get; protected set; }
        public virtual string SplashDescription { get; protected set; }
        public virtual bool ReportEnabled { get; protected set; }

        public TransactionChapterViewModel(IViewNavigation viewNavigation,
            ITransactionService transactionService)
        {
            _viewNavigation = viewNavigation;
            _transactionService = transactionService;
        }

        public virtual Task<IEnumerable<ITransactionItem>> GetForPeriodAsync(DateTime from, DateTime to, int groupsLoaded, CancellationToken cancellationToken)
        {
            return _transactionService.GetForPeriodAsync(from, to, groupsLoaded, cancellationToken);
        }

        public virtual IEnumerable<ITransactionItem> GetExisting(DateTime dateTime)
        {
            return _transactionService.GetExisting(dateTime);
        }

        public virtual Task<IEnumerable<ITransactionItem>> GetNextGroupAsync(DateTime dateTime, IEnumerable<ITransactionItem> prevItems, CancellationToken cancellationToken)
        {
            return _transactionService.GetNextGroupAsync(dateTime, prevItems, cancellationToken);
        }

        public virtual bool IsRequested(DateTime dateTime)
        {
            return _transactionService.IsRequested(dateTime);
        }

        /// <summary>
        /// Subclasses decide how a selected item opens its cheque and pass the callback on, as
        /// BonusDetailHandler does before refreshing the cheque.
        /// </summary>
        public abstract Task GetChequeDetailsAsync(object parameter, Func<ChequeViewModel, bool> isChequeUpdatedFunc);

        /// <summary>
        /// Empty hook run when the chapter is selected; subclasses override it to react.
        /// </summary>
        public virtual void OnSelected()
        { }

        /// <summary>
        /// Get Report over items.
        /// </summary>
        /// <param name="from">Beginning date.</param>
        /// <param name="to">Ending date.</param>
        /// <param name="cacheable">If <see langword="true"/>, cache selected data.</param>
        public virtual Task<ReportViewModel> GetReportAsync(DateTime from, DateTime to, bool cacheable, CancellationToken cancellationToken)
        {
            return _transactionService.GetReportAsync(from, to, cacheable, cancellationToken);
        }

        /// <summary>
        /// Delegates to the service so the month's stored transactions are reset there; the chapter
        /// holds no copy of its own.
        /// </summary>
        public void ResetTransactionsForMonth(DateTime month)
        {
            _transactionService.ResetTransactionsForMonth(month);
        }

        public void SetApplyedCard(long cardId)
        {
            // Stores the card id on the service rather than on the chapter. Later calls through
            // that service run with whatever CardId it then holds.
            _transactionService.CardId = cardId;
        }
    }
}
