using System.Collections.Generic;

namespace Loyalty.Mobile.ViewModels.Buys
{
    /// <summary>
    /// Per-month cache entry for transactions of type T.
    /// </summary>
    public class MonthlyTransactions<T>
    {
        /// <summary>
        /// Set IsRequested as soon as a load starts, so a second request for the same month is not
        /// issued.
        /// </summary>
        public IList<T> Transactions { get; set; }
        /// <summary>
        /// Whether data has been requested for the month
        /// whether already loaded or load async.
        /// </summary>

        public bool IsRequested { get; set; }
        /// <summary>
        /// Is data fully updated, that is all new items received
        /// or received data is outdated.
        /// </summary>
        public bool IsCompletelyUpdated { get; set; }
        /// <summary>
        /// How many groups are available for the month
        /// in case of fetching against Groups.
        /// </summary>
        public int GroupsLoadedCount { get; set; }
    }
}
