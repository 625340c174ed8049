/*
 * Months are cached in _months, keyed by their first day. GetNextGroupAsync fetches the next group
 * through _getPrevGroupDescFunc, maps it with GetCustomizedMap and appends it. GetExisting,
 * IsRequested and IsCompletelyUpdated only read that cache, and ResetTransactionsForMonth drops
 * one month. GetForPeriodAsync bypasses the cache, and reports have their own cache keyed by the
 * exact period. Derived classes must assign both delegates in their constructor before any of
 * these calls.
 */
using AutoMapper;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Transactions
{
    /// <summary>
    /// Loads transactions from the server and keeps them per month. A month is loaded group by
    /// group and counts as completely updated once a group comes back shorter than a full group.
    /// </summary>
    public abstract class TransactionService<TDto, TViewModel> : ITransactionService
    {
        protected ICustomerProvider _customerProvider;
        protected IRemoteDataService _remoteDataService;
        protected IMapper _mapper;
        protected ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;

        /// <summary>
        /// Derived delegates and GetReportAsync read this at call time; null is passed on as is.
        /// </summary>
        public long? CardId { get; set; }

        /// <summary>
        /// Loads the transactions of a period; the int is the number of groups already loaded.
        /// </summary>
        protected Func<DateTime?, DateTime?, int, CancellationToken, Task<IEnumerable<TDto>>> _getForPeriodFunc;

        /// <summary>
        /// Loads the next group of the month that starts at the given date.
        /// </summary>
        protected Func<DateTime, int, CancellationToken, Task<IEnumerable<TDto>>> _getPrevGroupDescFunc;

        /// <summary>
        /// Keyed by the first day of a month, so any date in that month reaches the same entry.
        /// </summary>
        private readonly ConcurrentDictionary<DateTime, MonthlyTransactions<ITransactionItem>> _months =
            new ConcurrentDictionary<DateTime, MonthlyTransactions<ITransactionItem>>();

        /// <summary>
        /// Entries are written only by cacheable report calls and are never removed here, not even
        /// by ResetTransactionsForMonth.
        /// </summary>
        private readonly ConcurrentDictionary<(DateTime, DateTime), ReportViewModel> _reports =
            new ConcurrentDictionary<(DateTime, DateTime), ReportViewModel>();

        protected TransactionService(ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IMapper mapper,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider)
        {
            _customerProvider = customerProvider;
            _remoteDataService = remoteDataService;
            _mapper = mapper;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;
        }

        public async Task<IEnumerable<ITransactionItem>> GetForPeriodAsync(DateTime from, DateTime to, int groupsLoaded, CancellationToken cancellationToken)
        {
            var dtos = await _getForPeriodFunc(from, to, groupsLoaded, cancellationToken).ConfigureAwait(false);

            // Period results are neither cached nor joined: no earlier items are passed to the
            // mapping.
            return GetCustomizedMap(dtos ?? Enumerable.Empty<TDto>(), null).Cast<ITransactionItem>().ToList();
        }

        public IEnumerable<ITransactionItem> GetExisting(DateTime dateTime)
        {
            // ToList hands out a copy, so later appends to the month do not change what the caller
            // holds.
            return _months.TryGetValue(GetMonth(dateTime), out var month)
                ? month.Transactions.ToList()
                : Enumerable.Empty<ITransactionItem>();
        }

        public async Task<IEnumerable<ITransactionItem>> GetNextGroupAsync(DateTime dateTime, IEnumerable<ITransactionItem> prevItems, CancellationToken cancellationToken)
        {
            // The month is created empty on first use and marked requested before the download, so
            // a failed download leaves it requested with its group count unchanged.
            var month = _months.GetOrAdd(GetMonth(dateTime), x => new MonthlyTransactions<ITransactionItem> { Transactions = new List<ITransactionItem>() });
            month.IsRequested = true;

            // A null answer counts as an empty group, which also marks the month complete below.
            var dtos = (await _getPrevGroupDescFunc(GetMonth(dateTime), month.GroupsLoadedCount, cancellationToken).ConfigureAwait(false))?.ToList()
                ?? new List<TDto>();
            // Items passed in by the caller take precedence over the cached month as the set new
            // transactions may join.
            var items = GetCustomizedMap(dtos, prevItems ?? month.Transactions).Cast<ITransactionItem>().ToList();

            month.GroupsLoadedCount++;
            // Completeness is judged on the downloaded count, not the mapped one: with a group
            // size of 10, 10 rows leave the month open and the next call skips 10, while 7 rows
            // close it.
            month.IsCompletelyUpdated = dtos.Count < Constants.cDownloadableItemsInGroupQuantity;
            foreach (var item in items)
                month.Transactions.Add(item);

            return items;
        }

        public bool IsRequested(DateTime dateTime)
        {
            return _months.TryGetValue(GetMonth(dateTime), out var month) && month.IsRequested;
        }

        public bool IsCompletelyUpdated(DateTime dateTime)
        {
            return _months.TryGetValue(GetMonth(dateTime), out var month) && month.IsCompletelyUpdated;
        }

        public async Task<ReportViewModel> GetReportAsync(DateTime from, DateTime to, bool cacheable, CancellationToken cancellationToken)
        {
            // The cache is used only when this call is cacheable, and the key must match from and
            // to exactly.
            if (cacheable && _reports.TryGetValue((from, to), out var cached))
                return cached;

            var token = await _loyaltyCredentialsProvider.GetTokenAsync().ConfigureAwait(false);
            var dto = await _remoteDataService.GetReportAsync(_loyaltyCredentialsProvider.Url, token,
                _customerProvider.ApplicationId, cancellationToken, from, to, CardId).ConfigureAwait(false);
            var report = _mapper.Map<ReportViewModel>(dto);

            // A non-cacheable call neither reads nor overwrites a cached report.
            if (cacheable)
                _reports[(from, to)] = report;

            return report;
        }

        public void ResetTransactionsForMonth(DateTime month)
        {
            // Only the month's transactions and flags are dropped; the next GetNextGroupAsync
            // starts again at group 0.
            _months.TryRemove(GetMonth(month), out _);
        }

        /// <summary>
        /// Maps the loaded transactions; items are the ones already shown, for services that join
        /// new transactions to them.
        /// </summary>
        protected virtual IEnumerable<TViewModel> GetCustomizedMap(IEnumerable<TDto> dtoCollection, IEnumerable<ITransactionItem> items)
        {
            // The default mapping ignores items; a derived service that joins transactions
            // overrides this.
            return _mapper.Map<IEnumerable<TViewModel>>(dtoCollection);
        }

        /// <summary>
        /// Example: the 17th at 14:00 gives the 1st of the same month at midnight.
        /// </summary>
        private static DateTime GetMonth(DateTime dateTime) => new DateTime(dateTime.Year, dateTime.Month, 1);
    }
}
