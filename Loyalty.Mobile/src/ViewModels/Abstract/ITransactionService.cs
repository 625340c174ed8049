/*
 * Contract for loading the transactions of the card in CardId, by period or in groups by date,
 * along with checks of whether a date was requested or fully updated and a report query.
 */
using Loyalty.Mobile.ViewModels.Buys;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface ITransactionService
    {
        long? CardId { get; set; }
        Task<IEnumerable<ITransactionItem>> GetForPeriodAsync(DateTime from, DateTime to, int groupsLoaded, CancellationToken cancellationToken);
        IEnumerable<ITransactionItem> GetExisting(DateTime dateTime);
        Task<IEnumerable<ITransactionItem>> GetNextGroupAsync(DateTime dateTime, IEnumerable<ITransactionItem> prevItems, CancellationToken cancellationToken);
        bool IsRequested(DateTime dateTime);
        bool IsCompletelyUpdated(DateTime dateTime);
        Task<ReportViewModel> GetReportAsync(DateTime from, DateTime to, bool cacheable, CancellationToken cancellationToken);
        /// <summary>
        /// A default interface member with an empty body, so implementers need not provide it, and
        /// calling it through the interface does nothing unless they do.
        /// </summary>
        public void ResetTransactionsForMonth(DateTime month) { }
    }
}
