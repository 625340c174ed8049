/*
 * Transaction-history chapter that extends IChapter with splash texts, a report switch, period and
 * paged loading of ITransactionItem, lookups by date, report building, per-month reset, card
 * filtering and cheque detail loading.
 */
using Loyalty.Mobile.ViewModels.Buys;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface ITransactionChapter : IChapter
    {
        string SplashHeader { get; }

        string SplashDescription { get; }

        bool ReportEnabled { get; }

        /// <summary>
        /// groupsLoaded tells the implementation how many groups the caller already holds for the
        /// period.
        /// </summary>
        Task<IEnumerable<ITransactionItem>> GetForPeriodAsync(DateTime from, DateTime to, int groupsLoaded, CancellationToken cancellationToken);

        IEnumerable<ITransactionItem> GetExisting(DateTime dateTime);

        /// <summary>
        /// Receives the items already shown so the next group can follow them. IsRequested and
        /// GetExisting answer by date without a remote call.
        /// </summary>
        Task<IEnumerable<ITransactionItem>> GetNextGroupAsync(DateTime dateTime, IEnumerable<ITransactionItem> prevItems, CancellationToken cancellationToken);

        bool IsRequested(DateTime dateTime);

        Task<ReportViewModel> GetReportAsync(DateTime from, DateTime to, bool cacheable, CancellationToken cancellationToken);

        void ResetTransactionsForMonth(DateTime month);

        /// <summary>
        /// Asks for the transactions of that card only.
        /// </summary>
        void SetApplyedCard(long cardId);

        /// <summary>
        /// Cheque details come from an untyped parameter, and the predicate decides whether the
        /// cheque counts as updated.
        /// </summary>
        Task GetChequeDetailsAsync(object parameter, Func<ChequeViewModel, bool> isChequeUpdatedFunc);
    }
}
