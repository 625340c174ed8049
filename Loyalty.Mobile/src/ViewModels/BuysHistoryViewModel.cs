using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Buys;
using Loyalty.Mobile.ViewModels.BuysHistoryViewModels;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Enums;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    /// <summary>
    /// The purchase and bonus history page. Each chapter (purchases, bonuses) is shown month by
    /// month over the last Constants.cDateRangeMaxChoosePeriodYears years, each month loaded
    /// group by group; a chosen date range shows its items after the period report. Command
    /// applies the range and loads its next group.
    /// </summary>
    public class BuysHistoryViewModel : ExecutableViewModel
    {
        private ITransactionChapter _selectedChapter;
        private FilterType _filterType = FilterType.Monthly;
        private bool _isDateRangeVisible;
        private bool _isDateChooserVisible;
        private bool _isChequeDetalizationLoading;
        private bool _rangeTransactionsLoading;
        private bool _isSplashVisible;
        private int _rangeTransactionsCount;
        private int _rangeGroupsLoaded;
        private DateTime _startDate;
        private DateTime _endDate;
        private DateTime? _selectedDate;
        private bool _isStartDateChoosing;

        public IConnectivity Connectivity => _connectivity;
        public ICustomerProvider CustomerProvider { get; }
        public string Title => CustomerProvider.BuysHistoryPageTitle;
        public string ChooseDateRange { get; } = AppResources.ChooseDate;
        public string ApplyButtonCaption { get; } = AppResources.Choose;

        public IEnumerable<ITransactionChapter> Chapters { get; }
        public ITransactionChapter SelectedChapter
        {
            get => _selectedChapter;
            set
            {
                if (value is null || !SetProperty(ref _selectedChapter, value))
                    return;
                value.OnSelected();
                // Months already opened show what the new chapter holds for them.
                foreach (var month in BuysHistory.Where(x => x.IsTouched).ToList())
                    ShowMonthAsync(month).SuppressWarning();
                if (FilterType == FilterType.Range)
                    LoadRangeAsync(true).SuppressWarning();
            }
        }

        /// <summary>
        /// One item per month, oldest first, ending with the current month.
        /// </summary>
        public ObservableCollection<BuysHistoryItemViewModel> BuysHistory { get; } = new ObservableCollection<BuysHistoryItemViewModel>();
        public DateTime? SelectedMonth => BuysHistory.LastOrDefault()?.DateTime;
        public ObservableCollection<ITransactionItem> RangeTransactions { get; } = new ObservableCollection<ITransactionItem>();

        public FilterType FilterType { get => _filterType; private set => SetProperty(ref _filterType, value); }
        public bool IsDateRangeVisible { get => _isDateRangeVisible; set => SetProperty(ref _isDateRangeVisible, value); }
        public bool IsDateChooserVisible { get => _isDateChooserVisible; set => SetProperty(ref _isDateChooserVisible, value); }
        public bool IsChequeDetalizationLoading { get => _isChequeDetalizationLoading; private set => SetProperty(ref _isChequeDetalizationLoading, value); }
        public bool RangeTransactionsLoading { get => _rangeTransactionsLoading; private set => SetProperty(ref _rangeTransactionsLoading, value); }
        public bool IsLoadingIndicatorTitleVisible => false;
        public bool IsLoadingBackgroundVisible => RangeTransactionsCount == 0;
        public bool IsSplashVisible { get => _isSplashVisible; private set => SetProperty(ref _isSplashVisible, value); }
        public int RangeTransactionsCount
        {
            get => _rangeTransactionsCount;
            private set
            {
                SetProperty(ref _rangeTransactionsCount, value);
                OnPropertyChanged(nameof(IsLoadingBackgroundVisible));
            }
        }

        public DateTime MinDate { get; }
        public DateTime MaxDate { get; }
        public DateTime StartDate { get => _startDate; private set => SetProperty(ref _startDate, value); }
        public DateTime EndDate { get => _endDate; private set => SetProperty(ref _endDate, value); }
        public DateTime? SelectedDate { get => _selectedDate; set => SetProperty(ref _selectedDate, value); }

        public ICommand ShowDateRangeCommand { get; }
        public ICommand SetStartDateCommand { get; }
        public ICommand SetEndDateCommand { get; }
        public ICommand ApproveDateCommand { get; }
        public ICommand SetMonthlyFilterCommand { get; }
        public ICommand GetNextGroupCommand { get; }
        public ICommand ForcedMonthlyRefreshCommand { get; }
        public ICommand GetChequeDetailsCommand { get; }

        public BuysHistoryViewModel(ICustomerProvider customerProvider,
            BuysChapterViewModel buysChapterViewModel,
            BonusesChapterViewModel bonusesChapterViewModel)
        {
            CustomerProvider = customerProvider;
            // The bonus chapter is left out where the brand hides bonus operations.
            Chapters = customerProvider.IsHideBonusesHistoryOperations
                ? new ITransactionChapter[] { buysChapterViewModel }
                : new ITransactionChapter[] { buysChapterViewModel, bonusesChapterViewModel };

            MaxDate = DateTime.Today;
            MinDate = MaxDate.AddYears(-Constants.cDateRangeMaxChoosePeriodYears);
            StartDate = MaxDate.ToTheBeginingOfTheMonth();
            EndDate = MaxDate;
            for (var month = MinDate.ToTheBeginingOfTheMonth(); month <= MaxDate; month = month.AddMonths(1))
                BuysHistory.Add(new BuysHistoryItemViewModel(customerProvider, month));

            ShowDateRangeCommand = new Command(() => IsDateRangeVisible = true);
            SetStartDateCommand = new Command(() => ChooseDate(true));
            SetEndDateCommand = new Command(() => ChooseDate(false));
            ApproveDateCommand = new Command(ApproveDate);
            SetMonthlyFilterCommand = new Command(() => FilterType = FilterType.Monthly);
            GetNextGroupCommand = new Command(async x => await GetNextGroupAsync(x).ConfigureAwait(false));
            ForcedMonthlyRefreshCommand = new Command(async () => await ForcedMonthlyRefreshAsync().ConfigureAwait(false));
            GetChequeDetailsCommand = new Command(async x => await GetChequeDetailsAsync(x).ConfigureAwait(false));
        }

        /// <summary>
        /// Selects the first chapter and shows the current month.
        /// </summary>
        public async Task InitializeAsync()
        {
            SelectedChapter = Chapters.First();
            await ShowMonthAsync(BuysHistory.Last()).ConfigureAwait(false);
        }

        /// <summary>
        /// The card the history was opened from (the cards page).
        /// </summary>
        public void SetApplyedCard(long cardId)
        {
            foreach (var chapter in Chapters)
                chapter.SetApplyedCard(cardId);
        }

        /// <summary>
        /// Months that had been loaded are loaded again, and so is the range when it is shown.
        /// </summary>
        public async Task UpdateListOnConnectionRestoredAsync()
        {
            await ForcedMonthlyRefreshAsync().ConfigureAwait(false);
            if (FilterType == FilterType.Range)
                await LoadRangeAsync(true).ConfigureAwait(false);
        }

        /// <summary>
        /// From the open range panel it applies the range; from the range list it loads the
        /// range's next group.
        /// </summary>
        protected override Task CommandHandlerAsync(object parameter) =>
            LoadRangeAsync(IsDateRangeVisible || FilterType != FilterType.Range);

        /// <summary>
        /// A fresh range starts with the period report where the chapter makes reports.
        /// </summary>
        private async Task LoadRangeAsync(bool fromStart)
        {
            var chapter = SelectedChapter;
            if (chapter is null || RangeTransactionsLoading)
                return;
            var from = StartDate.ToTheFirstSecondOfTheDay();
            var to = EndDate.ToTheLastSecondOfTheDay();
            RangeTransactionsLoading = true;
            try
            {
                if (fromStart)
                {
                    IsDateRangeVisible = false;
                    FilterType = FilterType.Range;
                    _rangeGroupsLoaded = 0;
                    RangeTransactions.Clear();
                    RangeTransactionsCount = 0;
                    if (chapter.ReportEnabled)
                        RangeTransactions.Add(await chapter.GetReportAsync(from, to, false, CancellationToken.None).ConfigureAwait(false));
                }
                var items = (await chapter.GetForPeriodAsync(from, to, _rangeGroupsLoaded, CancellationToken.None).ConfigureAwait(false)).ToList();
                _rangeGroupsLoaded++;
                items.ForEach(RangeTransactions.Add);
                RangeTransactionsCount += items.Count;
            }
            catch (Exception)
            {
                // A failed load keeps what is already shown; an empty range shows its splash.
            }
            finally
            {
                IsSplashVisible = RangeTransactionsCount == 0;
                RangeTransactionsLoading = false;
            }
        }

        private void ChooseDate(bool isStartDate)
        {
            _isStartDateChoosing = isStartDate;
            SelectedDate = isStartDate ? StartDate : EndDate;
            IsDateChooserVisible = true;
        }

        /// <summary>
        /// The range is kept in order: a start after the end moves the end, and the other way round.
        /// </summary>
        private void ApproveDate(object parameter)
        {
            if (!(parameter is DateTime date))
                return;
            if (_isStartDateChoosing)
            {
                StartDate = date;
                if (EndDate < date) EndDate = date;
            }
            else
            {
                EndDate = date;
                if (StartDate > date) StartDate = date;
            }
            IsDateChooserVisible = false;
        }

        /// <summary>
        /// Loads the next group of the month given (its first group comes after the month's
        /// report where the chapter makes reports).
        /// </summary>
        private async Task GetNextGroupAsync(object parameter)
        {
            var chapter = SelectedChapter;
            if (!(parameter is DateTime dateTime) || chapter is null)
                return;
            var month = BuysHistory.FirstOrDefault(x => x.DateTime == dateTime.ToTheBeginingOfTheMonth());
            if (month is null || month.IsLoading)
                return;
            month.TrySetIsLoading();
            try
            {
                var items = new List<ITransactionItem>();
                if (!month.Transactions.Any() && chapter.ReportEnabled)
                {
                    var (from, to) = month.DateTime.GetMonthRange();
                    items.Add(await chapter.GetReportAsync(from, to, true, CancellationToken.None).ConfigureAwait(false));
                }
                items.AddRange(await chapter.GetNextGroupAsync(month.DateTime, month.Transactions.ToList(), CancellationToken.None).ConfigureAwait(false));
                // A month with nothing in it shows its splash, not a lone report.
                if (chapter == SelectedChapter)
                    month.AddTransactions(month.Transactions.Any() || items.Any(x => !(x is ReportViewModel)) ? items : new List<ITransactionItem>());
            }
            catch (Exception)
            {
                month.AddTransactions(new List<ITransactionItem>());
            }
            finally
            {
                await month.TryUnsetIsLoadingAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// A month the chapter has loaded is shown from what it holds, after the month's report;
        /// any other month loads its first group.
        /// </summary>
        private async Task ShowMonthAsync(BuysHistoryItemViewModel month)
        {
            var chapter = SelectedChapter;
            month.IsSplashVisible = false;
            if (!chapter.IsRequested(month.DateTime))
            {
                month.SetTransactions(new List<ITransactionItem>(), false);
                await GetNextGroupAsync(month.DateTime).ConfigureAwait(false);
                return;
            }
            var items = chapter.GetExisting(month.DateTime).ToList();
            if (items.Any() && chapter.ReportEnabled)
            {
                var (from, to) = month.DateTime.GetMonthRange();
                items.Insert(0, await chapter.GetReportAsync(from, to, true, CancellationToken.None).ConfigureAwait(false));
            }
            month.SetTransactions(items, true);
        }

        private async Task ForcedMonthlyRefreshAsync()
        {
            var chapter = SelectedChapter;
            foreach (var month in BuysHistory.Where(x => x.IsTouched).ToList())
            {
                month.IsForcedLoading = true;
                chapter?.ResetTransactionsForMonth(month.DateTime);
                month.IsSplashVisible = false;
                month.SetTransactions(new List<ITransactionItem>(), false);
                await GetNextGroupAsync(month.DateTime).ConfigureAwait(false);
                month.IsForcedLoading = false;
            }
        }

        /// <summary>
        /// Opens a cheque or a bonus of the list through the chapter it belongs to.
        /// </summary>
        private async Task GetChequeDetailsAsync(object parameter)
        {
            if (SelectedChapter is null || IsChequeDetalizationLoading)
                return;
            IsChequeDetalizationLoading = true;
            try
            {
                await SelectedChapter.GetChequeDetailsAsync(parameter, null).ConfigureAwait(false);
            }
            finally
            {
                IsChequeDetalizationLoading = false;
            }
        }
    }
}
