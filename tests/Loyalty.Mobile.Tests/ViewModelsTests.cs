/*
 * Tests of the view models, run without the app. Fake<T> builds interface objects through
 * DispatchProxy that answer by member name, and the view models get their services from it.
 * History() joins a fake customer provider, a purchase chapter and a bonus chapter into a
 * BuysHistoryViewModel. The Chapter subclass feeds that history fixed items and a fixed report.
 * The tests cover the month list and its report, the hidden bonus chapter, the date range, tab
 * visibility, WithTryAsync's failure paths and the About page's refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.ViewModels.BuysHistoryViewModels;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Plugin.Connectivity.Abstractions;
using Xunit;

namespace Loyalty.Mobile.Tests
{
    /// <summary>
    /// An interface whose members answer the values given by name, and defaults otherwise.
    /// </summary>
    public class Fake<T> : DispatchProxy where T : class
    {
        /// <summary>
        /// Answers keyed by member name; argument values are never looked at, so overloads share
        /// one answer.
        /// </summary>
        private Dictionary<string, object> _values;

        public static T With(Dictionary<string, object> values = null)
        {
            // Create hands back the proxy typed as T; the cast through object reaches the Fake<T>
            // behind it to set its answers.
            var proxy = Create<T, Fake<T>>();
            ((Fake<T>)(object)proxy)._values = values ?? new Dictionary<string, object>();
            return proxy;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            // Getters are called as "get_Name", so the prefix is dropped: reading IsConnected
            // looks up "IsConnected", and the method GetAboutLoyaltyProgramm looks up its own
            // name.
            var name = method.Name.StartsWith("get_") ? method.Name.Substring(4) : method.Name;
            if (_values.TryGetValue(name, out var value))
                return value;
            // With no answer, a value type gets its default (bool false, int 0), while void and
            // reference types, Task included, get null.
            return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
        }
    }

    public class ViewModelsTests
    {
        /// <summary>
        /// xunit builds a new instance for each test, so the platform services are installed before
        /// every test.
        /// </summary>
        public ViewModelsTests() => TestPlatformServices.Install();

        /// <summary>
        /// An empty transaction, told apart only by identity in Assert.Same.
        /// </summary>
        private class Item : ITransactionItem { }

        /// <summary>
        /// A purchase chapter whose every month holds the items given.
        /// </summary>
        private class Chapter : BuysChapterViewModel
        {
            private readonly ITransactionItem[] _items;

            /// <summary>
            /// Every month asked for returns these same items, including none when built with no
            /// arguments.
            /// </summary>
            public Chapter(params ITransactionItem[] items) : base(null, null) => _items = items;

            /// <summary>
            /// Always false, so no month counts as already requested.
            /// </summary>
            public override bool IsRequested(DateTime dateTime) => false;

            public override Task<IEnumerable<ITransactionItem>> GetNextGroupAsync(DateTime dateTime, IEnumerable<ITransactionItem> prevItems, CancellationToken cancellationToken) =>
                Task.FromResult<IEnumerable<ITransactionItem>>(_items);

            /// <summary>
            /// Each report is a fresh ReportViewModel built from "$".
            /// </summary>
            public override Task<ReportViewModel> GetReportAsync(DateTime from, DateTime to, bool cacheable, CancellationToken cancellationToken) =>
                Task.FromResult(new ReportViewModel("$"));
        }

        /// <summary>
        /// The fake provider answers only IsHideBonusesHistoryOperations; without a chapter given,
        /// a plain BuysChapterViewModel built on nulls is used.
        /// </summary>
        private static BuysHistoryViewModel History(BuysChapterViewModel buys = null, bool hideBonuses = false) =>
            new BuysHistoryViewModel(
                Fake<ICustomerProvider>.With(new Dictionary<string, object> { ["IsHideBonusesHistoryOperations"] = hideBonuses }),
                buys ?? new BuysChapterViewModel(null, null),
                new BonusesChapterViewModel(null, Enumerable.Empty<IBonusDetailHandler>(), null));

        [Fact]
        public void History_HasOneItemPerMonthOfTheLastThreeYears_EndingWithTheCurrentMonth()
        {
            var history = History();
            var currentMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

            // Indexes 0 to 36 give the month 36 months back through the current month: three whole
            // years plus the current month, oldest first.
            Assert.Equal(Enumerable.Range(0, 37).Select(i => currentMonth.AddMonths(i - 36)), history.BuysHistory.Select(x => x.DateTime));
            Assert.Equal(currentMonth, history.SelectedMonth);
        }

        [Fact]
        public async Task HistoryMonth_ShowsTheMonthReportFirst_ButAnEmptyMonthOnlyItsSplash()
        {
            var item = new Item();
            var history = History(new Chapter(item));
            await history.InitializeAsync();
            // The last month is the current one, the one loaded by InitializeAsync here.
            var month = history.BuysHistory.Last();

            Assert.IsType<ReportViewModel>(month.Transactions[0]);
            Assert.Same(item, month.Transactions[1]);

            var emptyHistory = History(new Chapter());
            await emptyHistory.InitializeAsync();
            var emptyMonth = emptyHistory.BuysHistory.Last();

            // With no items, the month gets no report at all and shows its splash instead.
            Assert.Empty(emptyMonth.Transactions);
            Assert.True(emptyMonth.IsSplashVisible);
        }

        [Fact]
        public void History_LeavesOutTheBonusChapter_WhereTheBrandHidesBonusOperations()
        {
            // By default there are two chapters, purchases and bonuses; when hidden, only the
            // purchase chapter is left.
            Assert.Equal(2, History().Chapters.Count());
            Assert.IsType<BuysChapterViewModel>(Assert.Single(History(hideBonuses: true).Chapters));
        }

        [Fact]
        public void DateRange_StaysInOrder_WhenTheStartChosenIsAfterTheEnd()
        {
            var history = History();
            // A start chosen five days after the end.
            var later = history.EndDate.AddDays(5);

            history.SetStartDateCommand.Execute(null);
            history.ApproveDateCommand.Execute(later);

            Assert.Equal(later, history.StartDate);
            // The end is moved up to the new start, not the other way round, and approving closes
            // the chooser.
            Assert.Equal(later, history.EndDate);
            Assert.False(history.IsDateChooserVisible);
        }

        [Fact]
        public void CouponTab_IsShown_OnlyToAnAuthorizedUserWithCouponsOn()
        {
            var tab = new CouponTabbedViewModel(null, Fake<ICustomerProvider>.With());

            // Being authorized is not enough: with coupons off the tab is neither visible nor
            // available.
            tab.ApplySettings(new SettingsModel { IsAuthorized = true, IsVisibleCoupons = false });
            Assert.False(tab.IsVisible || tab.IsAvailable);

            tab.ApplySettings(new SettingsModel { IsAuthorized = true, IsVisibleCoupons = true });
            Assert.True(tab.IsVisible && tab.IsAvailable);
        }

        [Fact]
        public void FavoritesTab_IsShownBySetting_ButAvailableOnlyWhenAuthorized()
        {
            var tab = new FavoriteItemTabbedViewModel(null, Fake<ICustomerProvider>.With());

            // Visibility follows the setting alone, while availability also needs authorization.
            tab.ApplySettings(new SettingsModel { IsAuthorized = false, IsVisibleFavoriteItems = true });

            Assert.True(tab.IsVisible);
            Assert.False(tab.IsAvailable);
        }

        [Fact]
        public async Task WithTryAsync_ReturnsTheDefaultResult_AndCallsTheHandler_WhenTheOperationFails()
        {
            Exception caught = null;
            Func<Task<int>> failing = () => throw new InvalidOperationException();

            // The operation throws at once, before it returns a task; there is no success handler,
            // and defaultResult 7 comes back.
            var result = await failing.WithTryAsync(null, ex => { caught = ex; return Task.CompletedTask; }, defaultResult: 7);

            Assert.Equal(7, result);
            Assert.IsType<InvalidOperationException>(caught);
        }

        [Fact]
        public async Task WithTryAsync_PassesALaterFailureOfTheSuccessHandlerToTheHandler()
        {
            Exception caught = null;
            Func<Task<int>> operation = () => Task.FromResult(1);
            // Task.Yield makes the handler throw only after it has returned a task, so the failure
            // comes through the awaited task.
            async Task FailLater(int value) { await Task.Yield(); throw new InvalidOperationException(); }

            await operation.WithTryAsync(FailLater, ex => { caught = ex; return Task.CompletedTask; });
            Assert.IsType<InvalidOperationException>(caught);

            caught = null;
            // The handler still receives the late failure when a defaultResult is given.
            await operation.WithTryAsync(FailLater, ex => { caught = ex; return Task.CompletedTask; }, defaultResult: 0);
            Assert.IsType<InvalidOperationException>(caught);
        }

        private class About : AboutViewModel
        {
            /// <summary>
            /// The token provider answers GetTokenAsync with a finished "token" task; the base
            /// class's _connectivity field is replaced by a fake that reports a connection.
            /// </summary>
            public About(IRemoteDataService remote) : base(Fake<ICustomerProvider>.With(), remote, null,
                Fake<ILoyaltyCredentialsProvider>.With(new Dictionary<string, object> { ["GetTokenAsync"] = Task.FromResult("token") })) =>
                _connectivity = Fake<IConnectivity>.With(new Dictionary<string, object> { ["IsConnected"] = true });
        }

        [Fact]
        public void About_APullWhileTheTextIsStillLoadingStopsItsSpinner()
        {
            // The text stays unanswered while both pulls run, so the first load is still pending
            // at the second pull.
            var text = new TaskCompletionSource<string>();
            var about = new About(Fake<IRemoteDataService>.With(new Dictionary<string, object> { ["GetAboutLoyaltyProgramm"] = text.Task }));

            about.PullToRefreshCommand.Execute(null);
            about.PullToRefreshCommand.Execute(null);

            Assert.False(about.IsRefreshing);
            // Finishing the text lets the pending load end once the assertion has been made.
            text.SetResult("<p>Один бонус</p>");
        }
    }
}
