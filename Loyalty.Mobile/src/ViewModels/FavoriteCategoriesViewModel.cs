/*
 * Drives a screen where the user picks favorite categories. It loads the categories and change
 * rules from the remote data service, lets the user toggle choices up to a maximum, and saves them
 * after a confirmation alert. Loading and saving share the base class's _concurrentBlocker, so
 * only one of them runs at a time. When the device is offline, either action is parked in
 * _onConnectedDelayFunc after subscribing to connectivity changes. Messages appear in one flyout,
 * either a timed temporary one or a commit flyout with a button, and day counts compare calendar
 * dates against the server date from the last load, not the device clock.
 */
using AutoMapper;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Infrastructure.Conjugator;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Settings.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.ViewModels
{
    /// <summary>
    /// Keeps the loaded categories, the change limits and the flyout state for a single
    /// favorite-categories page.
    /// </summary>
    public class FavoriteCategoriesViewModel : WebServiceViewModel
    {
        #region Fields

        #region Dependencies

        /// <summary>
        /// Most categories that may be chosen at once, as sent with the last load;
        /// ChooseCategoryCommandHandlerAsync rejects a new choice at this count.
        /// </summary>
        private int _maxCategoriesCount;
        private Conjugator _conjugator;
        private IMapper _mapper;

        #endregion // Dependencies

        /// <summary>
        /// Returns true once a non-empty category list has been loaded. CommandHandlerAsync then
        /// skips any further reload, and the load and error paths use it to choose between a flyout
        /// or alert and the splash.
        /// </summary>
        protected Func<bool> _refreshDenyCondition;

        /// <summary>
        /// Days between allowed changes, from the last load; also used as the fallback wait when no
        /// next change date is known.
        /// </summary>
        private int _changeDelay;
        /// <summary>
        /// Server's current date from the last load. Every day count here subtracts its Date from
        /// another date, so the device clock plays no part.
        /// </summary>
        private DateTime _serverDateTime;
        private IViewNavigation _viewNavigation;

        /// <summary>
        /// Number of categories with IsCorrected set; CommitChoosenCategoryCommand can only execute
        /// while it is above zero.
        /// </summary>
        private int _affectedCategoriesCount;
        private List<FavoriteCategoryViewModel> _categories;

        /// <summary>
        /// Date from which changes are allowed again. It stays null until a load finds changes
        /// blocked or a save succeeds, and those are the only paths that disable categories.
        /// </summary>
        private DateTime? _nextChangeDate;
        /// <summary>
        /// Flyout state saved by the first temporary flyout in a row, so ShowTempFlyoutAsync can
        /// restore the flyout it covered if the timer runs out.
        /// </summary>
        private bool _shouldRefly;
        private bool _isTempFlyoutDisplaying;
        private string _reflyComment;
        private bool _reflyCommitButtonVisible;

        private string _comment;
        private WebViewSource _source;
        private bool _isFlyoutCommitButtonVisible;
        private bool _isFlyoutVisible;

        /// <summary>
        /// Completing this cuts a timed flyout short; ShowFlyoutWithAutoHideAsync reports that case
        /// as true and the covered flyout is then not restored.
        /// </summary>
        private TaskCompletionSource<bool> _autoHidingTaskCompletionSource = new TaskCompletionSource<bool>();
        /// <summary>
        /// Completed by DraggableOnHidedCommand when the view finishes its hide animation;
        /// HideDraggableAsync awaits it so a new flyout is never shown while the old one is still
        /// sliding out.
        /// </summary>
        private TaskCompletionSource<bool> _draggableHidingCompletedTaskCompletionSource = new TaskCompletionSource<bool>();

        #endregion // Fields

        #region Properties

        #region Static resources

        public string CommitButtonTitle { get; } = AppResources.ConfirmYourChoice;

        private string _favoriteCategoriesSimpleUnits { get; }
        private string _favoriteCategoriesOfUnits { get; }

        #endregion // Static resources

        #region Bindables

        public virtual string Comment
        {
            get => _comment;
            private set => SetProperty(ref _comment, value);
        }

        public virtual WebViewSource Source
        {
            get => _source;
            private set => SetProperty(ref _source, value);
        }

        public ICommand ModifyFavoriteCommand { get; set; }

        public string ImagePath { get; set; }

        public string CommitButtonCaption { get; }

        public virtual ICommand CommitChoosenCategoryCommand { get; }

        public ICommand ChooseCategoryCommand { get; }

        public ICommand DraggableOnHidedCommand { get; }

        public bool IsFlyoutCommitButtonVisible
        {
            get => _isFlyoutCommitButtonVisible;
            private set => SetProperty(ref _isFlyoutCommitButtonVisible, value);
        }

        public bool IsFlyoutVisible
        {
            get => _isFlyoutVisible;
            set => SetProperty(ref _isFlyoutVisible, value);
        }

        #endregion // Bindables

        #endregion // Properties

        #region Constructors

        public FavoriteCategoriesViewModel(
            ICustomerProvider                     customerProvider, 
            IRemoteDataService                    remoteDataService, 
            ISettings                             settings, 
            IViewNavigation                       viewNavigation,
            IMapper                               mapper,
            Conjugator                            conjugator,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider)
            : base(customerProvider, remoteDataService, settings, loyaltyCredentialsProvider)
        {
            // Customer-specific unit wording wins; the app resources are the fallback when the
            // provider gives null.
            _favoriteCategoriesSimpleUnits = customerProvider.FavoriteCategoriesSimpleUnits
                ?? AppResources.FavoriteCategoriesSimpleUnits;
            _favoriteCategoriesOfUnits = customerProvider.FavoriteCategoriesOfUnits
                ?? AppResources.FavoriteCategoriesOfUnits;

            _refreshDenyCondition = () => (_categories != null) && _categories.Any();

            _conjugator = conjugator;
            _mapper = mapper;
            _viewNavigation = viewNavigation;

            CommitButtonCaption = AppResources.Choose;
            ImagePath = CustomerProvider.ImagePath;

            // The can-execute predicate requires at least one uncommitted change.
            CommitChoosenCategoryCommand = new Command(
                async x => await CommitChoosenCategoryCommandHandlerAsync(x).ConfigureAwait(false),
                x => _affectedCategoriesCount > 0);
            ChooseCategoryCommand = new Command(
                async x => await ChooseCategoryCommandHandlerAsync(x).ConfigureAwait(false));
            DraggableOnHidedCommand = new Command(x => _draggableHidingCompletedTaskCompletionSource?.TrySetResult(true));
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Entry point for the page; runs the same load as the refresh command with no parameter.
        /// </summary>
        public Task InitiallyUpdateAsync()
        {
            return CommandHandlerAsync();
        }

        protected override async Task CommandHandlerAsync(object obj = null)
        {
            // The pattern match also binds loyaltyCredentialsProvider, which the local load
            // function captures for its URL and token.
            if ((!(_credentialsProvider is ILoyaltyCredentialsProvider loyaltyCredentialsProvider))
                || _refreshDenyCondition())
            {
                return;
            }

            if (!_connectivity.IsConnected)
            {
                // The flag keeps the connectivity handler from being attached more than once
                // across repeated offline attempts.
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

                    _isConnetionChangedSubscribed = true;
                }

                _onConnectedDelayFunc = new Func<Task>(GetCategoriesInternal);

                // With no page content loaded yet the splash explains the outage; otherwise an
                // alert is shown over the existing content.
                if (Source == default)
                {
                    SetSplash(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription);
                }
                else
                {
                    _viewNavigation.DisplayAlert(
                        AppResources.InternetConnectionIsLost,
                        AppResources.InternetConnectionLostDescription,
                        AppResources.Ok);
                }

                return;
            }

            await GetCategoriesInternal().ConfigureAwait(false);

            async Task GetCategoriesInternal()
            {
                // Shared guard with SaveCategoriesInternal: Exchange sets the flag to 1 and
                // returns the old value, so a second caller sees 1 and leaves.
                if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
                {
                    return;
                }

                // Ends any timed flyout still counting down, so it does not stay up while new data
                // loads.
                _autoHidingTaskCompletionSource?.TrySetResult(true);

                SetIsLoading(true);

                string token = await loyaltyCredentialsProvider.GetTokenAsync();

                await CommonFuncExtentions.WithTryAsync(
                    () => _remoteDataService.GetCategoriesAsync(
                        loyaltyCredentialsProvider.Url,
                        token,
                        CustomerProvider.ApplicationId,
                        CancellationToken.None),
                    async dto =>
                    {
                        var viewModel = _mapper.Map<FavoriteCategoryInfoViewModel>(dto);

                        Source = viewModel.Source;
                        
                        _maxCategoriesCount = dto.MaxCategoriesCount;
                        _changeDelay = dto.ChangeDelay;
                        _serverDateTime = dto.CurrentDate;

                        string commentText = null;

                        // With no change date, or when GetChangeBlocked returns true, every
                        // category is enabled and the default prompt is shown; otherwise the
                        // categories keep their mapped state and a countdown is shown.
                        if (viewModel.ChangedDate == default || viewModel.ChangedDate.Value.GetChangeBlocked(_serverDateTime, _changeDelay))
                        {
                            commentText = GetDefaultCommentText(viewModel.Categories);

                            viewModel.Categories.ForEach(x => x.IsEnabled = true);
                        }
                        else
                        {
                            // Example: changed on the 1st with a delay of 14 gives the 15th; with
                            // a server date of the 5th, days is 10.
                            _nextChangeDate = viewModel.ChangedDate.Value.AddDays(_changeDelay);

                            int days = (_nextChangeDate.Value.Date - _serverDateTime.Date).Days;

                            commentText = $"{AppResources.ChangingYourFavoriteCategoryIsAvailableThrough} "
                                + $"{days} {_conjugator.GetInDayConjugation(days)}";
                        }

                        _affectedCategoriesCount = viewModel.Categories.Count(x => x.IsCorrected);
                        // A list is reused as is; any other sequence is copied so List.ForEach is
                        // available later.
                        _categories = viewModel.Categories as List<FavoriteCategoryViewModel> ?? viewModel.Categories.ToList();

                        if (_refreshDenyCondition())
                        {
                            IsSplashVisible = false;
                            // Gives the page a second after the splash is hidden before the first
                            // flyout appears.
                            await Task.Delay(TimeSpan.FromSeconds(1));

                            await ShowTempFlyoutAsync(commentText).ConfigureAwait(false);
                        }
                        else
                        {
                            SetSplash(
                                CustomerProvider.FavoriteItemSplashHeader ?? AppResources.FavoriteCategoriesSplashHeader,
                                AppResources.FavoriteCategoriesSplashDescription);
                        }
                    },
                    ex =>
                    {
                        // A user cancellation is silent and leaves the current view as it is.
                        if (ex is OperationCanceledByUserException)
                        {
                            return;
                        }

                        string message = AppResources.DataReceiveError;

                        if (ex is LoyaltyException loyaltyException)
                        {
                            message = loyaltyException.Message;
                        }

                        // With categories already on screen only an alert is shown; with none, the
                        // splash stays the page's content.
                        if (_refreshDenyCondition())
                        {
                            IsSplashVisible = false;

                            _viewNavigation.DisplayAlert(AppResources.Warning, message, AppResources.Ok);
                        }
                        else
                        {
                            SetSplash(
                                CustomerProvider.FavoriteItemSplashHeader ?? AppResources.FavoriteCategoriesSplashHeader,
                                AppResources.FavoriteCategoriesSplashDescription);
                        }
                    });

                // The flag is released after the callbacks finish, so a save cannot start while a
                // loaded result is still being applied.
                SetIsLoading(false);

                Interlocked.Exchange(ref _concurrentBlocker, 0);
            }
        }

        private async Task ChooseCategoryCommandHandlerAsync(object parameter)
        {
            // The view passes the category ID as a string; anything unparsable, or an ID not in
            // _categories, is ignored.
            if (!(parameter is string paramString)
                || !int.TryParse(paramString, out int id))
            {
                return;
            }

            if (!(_categories.FirstOrDefault(x => x.ID == id) is FavoriteCategoryViewModel selectedFavoriteCategorie))
            {
                return;
            }

            // A disabled category only repeats the countdown; _nextChangeDate is set whenever
            // categories are disabled, so Value is present here.
            if (!selectedFavoriteCategorie.IsEnabled)
            {
                int days = (_nextChangeDate.Value.Date - _serverDateTime.Date).Days;

                await ShowTempFlyoutAsync(
                    $"{AppResources.ChangingYourFavoriteCategoryIsAvailableThrough} "
                        + $"{days} {_conjugator.GetInDayConjugation(days)}")
                .ConfigureAwait(false);
                return;
            }

            int choosenCategoriesCount = _categories.Count(x => x.IsChoosen);

            // Unchoosing is always allowed; choosing is refused at the limit. Example: with a
            // maximum of 3 and 3 chosen, tapping an unchosen category only shows the limit
            // message.
            if ((choosenCategoriesCount >= _maxCategoriesCount) && !selectedFavoriteCategorie.IsChoosen)
            {
                await ShowTempFlyoutAsync(
                    AppResources.ChoosenCategoryCountExceeded + " " + _favoriteCategoriesOfUnits.ToLowerInvariant() + ".")
                .ConfigureAwait(false);

                return;
            }

            // A category already changed is rolled back instead of toggled again, so a second tap
            // undoes the first.
            if (selectedFavoriteCategorie.IsCorrected)
            {
                selectedFavoriteCategorie.RollbackChanges();
            }
            else
            {
                selectedFavoriteCategorie.IsChoosen = !selectedFavoriteCategorie.IsChoosen;
            }

            // Tells the view which heart image to draw for this category, based on its new chosen
            // state.
            ModifyFavoriteCommand?.Execute(new CategorySignChangeEventArgs
            {
                CategorySign = selectedFavoriteCategorie.IsChoosen
                    ? "heart_selected.png"
                    : "heart_unselected.png",
                CategoryId = selectedFavoriteCategorie.ID
            });

            // If the last pending change was undone there is nothing to commit, so the commit
            // flyout is hidden.
            _affectedCategoriesCount = _categories.Count(x => x.IsCorrected);

            if (_affectedCategoriesCount == 0)
            {
                IsFlyoutVisible = false;

                return;
            }

            choosenCategoriesCount = _categories.Count(x => x.IsChoosen);

            StringBuilder commentStringBuilder = new StringBuilder();

            // Remaining slots are listed only below the maximum. Example: a maximum of 3 with 1
            // chosen appends ": 2", while at 3 the comment stays empty.
            if (choosenCategoriesCount < _maxCategoriesCount)
            {
                commentStringBuilder.Append(
                    $"{AppResources.YouCanChangeSelectionFavoriteCategories}: " +
                    $"{_maxCategoriesCount - choosenCategoriesCount}");
            }

            // A timed flyout is cut short and awaited until the view reports it hidden. Because it
            // ended early, ShowTempFlyoutAsync does not restore its covered flyout over this one.
            if (_isTempFlyoutDisplaying)
            {
                _autoHidingTaskCompletionSource.TrySetResult(true);
                await _draggableHidingCompletedTaskCompletionSource.Task;
            }
            else
            {
                await HideDraggableAsync();
            }

            // The commit flyout has no timer; it stays until hidden or replaced.
            ShowFlyout(commentStringBuilder.ToString(), true);
        }

        protected virtual async Task CommitChoosenCategoryCommandHandlerAsync(object parameter)
        {
            // Checked again because the handler is virtual and can be called without going through
            // the command.
            if (!CommitChoosenCategoryCommand.CanExecute(parameter))
            {
                return;
            }

            // Uses the days left until _nextChangeDate when known, otherwise the full delay.
            // Example: no pending date and a delay of 14 gives 14.
            int days = ((_nextChangeDate != default) && (_nextChangeDate.HasValue))
                ? (_nextChangeDate.Value.Date - _serverDateTime.Date).Days
                : _changeDelay;

            string message = $"{AppResources.FavoriteCategoryModificationRequestPostfix} "
                + $"{days} {_conjugator.GetDuringDayConjugation(days)}";

            // With zero days the countdown text is dropped and the alert ends after the unit
            // wording.
            if (days == 0)
            {
                message = default;
            }

            // Declining, or a load or save already holding _concurrentBlocker, leaves the choices
            // uncommitted.
            if (!await _viewNavigation.DisplayAlertAsync(
                    AppResources.Warning,
                    AppResources.FavoriteCategoryModificationRequestPrefix + " " +
                        $"{_favoriteCategoriesSimpleUnits.ToLowerInvariant()} {message}",
                    AppResources.Ok,
                    AppResources.Cancel)
                || (_concurrentBlocker != default(int)))
            {
                return;
            }

            // The commit flyout is hidden before saving so its button cannot be pressed again
            // while the request runs.
            IsFlyoutVisible = false;

            await CommitCategoriesAsync().ConfigureAwait(false);
        }

        private async Task CommitCategoriesAsync()
        {
            if (!(_credentialsProvider is ILoyaltyCredentialsProvider loyaltyCredentialsProvider))
            {
                return;
            }

            // Same offline handling as the load, except it always alerts, because the category
            // list is already on screen.
            if (!_connectivity.IsConnected)
            {
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

                    _isConnetionChangedSubscribed = true;
                }

                _onConnectedDelayFunc = new Func<Task>(SaveCategoriesInternal);

                _viewNavigation.DisplayAlert(
                    AppResources.InternetConnectionIsLost,
                    AppResources.InternetConnectionLostDescription,
                    AppResources.Ok);

                return;
            }

            await SaveCategoriesInternal().ConfigureAwait(false);

            async Task SaveCategoriesInternal()
            {
                // Same guard as the load, so a save never overlaps a refresh or another save.
                if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
                {
                    return;
                }

                SetIsLoading(true);

                string token = await loyaltyCredentialsProvider.GetTokenAsync();

                await CommonFuncExtentions.WithTryAsync(
                    () => _remoteDataService.SaveCategories(
                        _categories.Where(x => x.IsChoosen).Select(x => x.ID),
                        loyaltyCredentialsProvider.Url,
                        token,
                        CustomerProvider.ApplicationId,
                        CancellationToken.None),
                    async () =>
                    {
                        // Categories left unchosen get the disabled heart in the view.
                        foreach (var category in _categories.Where(x => !x.IsChoosen))
                        {
                            ModifyFavoriteCommand?.Execute(new CategorySignChangeEventArgs
                            {
                                CategorySign = "heart_disabled.png",
                                CategoryId = category.ID
                            });
                        }

                        // The next change date counts from the stored server date; because
                        // _changeDelay is whole days, days here equals _changeDelay.
                        _nextChangeDate = _serverDateTime.AddDays(_changeDelay);
                        int days = (_nextChangeDate.Value.Date - _serverDateTime.Date).Days;

                        // Pending changes are committed; categories stay enabled only when the
                        // delay is zero.
                        _categories.ForEach(x =>
                        {
                            x.CommitChanges();
                            x.IsEnabled = days == 0;
                        });

                        _affectedCategoriesCount = _categories.Count(x => x.IsCorrected);

                        // A zero delay shows the default prompt again; otherwise it shows the
                        // countdown until the next allowed change.
                        string message = (days <= 0)
                            ? GetDefaultCommentText(_categories)
                            : $"{AppResources.ChangingYourFavoriteCategoryIsAvailableThrough} " +
                                $"{days} {_conjugator.GetInDayConjugation(days)}";

                        await ShowTempFlyoutAsync(message).ConfigureAwait(false);
                    },
                    ex =>
                    {
                        if (ex is OperationCanceledByUserException)
                        {
                            return;
                        }

                        if (ex is LoyaltyException loyaltyException)
                        {
                            _viewNavigation.DisplayAlert(AppResources.Warning, loyaltyException.Message, AppResources.Ok);
                        }
                        else
                        {
                            _viewNavigation.DisplayAlert(
                                AppResources.Warning,
                                AppResources.DataReceiveError,
                                AppResources.Ok);
                        }
                    });

                SetIsLoading(false);

                Interlocked.Exchange(ref _concurrentBlocker, 0);
            }
        }

        /// <summary>
        /// Prefix depends on whether anything is chosen, followed by the maximum. Example: nothing
        /// chosen and a maximum of 3 gives the ChooseYourFavoriteCategories text, ": " and 3.
        /// </summary>
        private string GetDefaultCommentText(IEnumerable<FavoriteCategoryViewModel> categories)
        {
            StringBuilder builder = new StringBuilder(categories.Any(x => x.IsChoosen)
                    ? AppResources.YouCanChangeSelectionFavoriteCategories + ": "
                    : AppResources.ChooseYourFavoriteCategories + ": ");

            builder.Append($"{_maxCategoriesCount}");

            return builder.ToString();
        }

        /// <summary>
        /// Shows a flyout without a commit button, then waits for whichever ends first: the
        /// Constants.cFlyoutShowTimeSec timer or completion of the auto-hide source. Returns true
        /// only when it was cut short through the source, and false when the timer ran out.
        /// </summary>
        private async Task<bool> ShowFlyoutWithAutoHideAsync(string comment)
        {
            ShowFlyout(comment, isFlyoutCommitButtonVisible:false);

            // A pending source is shared, so completing it ends the flyout started here; a
            // completed one is replaced so an earlier completion does not end this flyout at once.
            var registredTaskCompletionSource = RefreshAutoHidingCompletionTaskSource();

            await Task.WhenAny(Task.Delay(TimeSpan.FromSeconds(Constants.cFlyoutShowTimeSec)), registredTaskCompletionSource.Task);

            await HideDraggableAsync().ConfigureAwait(false);

            return registredTaskCompletionSource.Task.Status.Equals(TaskStatus.RanToCompletion);
        }

        private void ShowFlyout(string comment, bool isFlyoutCommitButtonVisible)
        {
            Comment = comment;

            IsFlyoutCommitButtonVisible = isFlyoutCommitButtonVisible;

            IsFlyoutVisible = true;
        }

        /// <summary>
        /// Shows a timed message over whatever flyout is up, then puts that flyout back when the
        /// timer runs out. The covered state is saved only by the first temporary flyout in a row,
        /// so chaining messages never saves another temporary flyout as the one to restore.
        /// </summary>
        private async Task ShowTempFlyoutAsync(string comment)
        {
            bool isTempFlyoutDisplayed = _isTempFlyoutDisplaying;

            if (!_isTempFlyoutDisplaying)
            {
                _shouldRefly = _isFlyoutVisible;
                _reflyComment = _comment;
                _reflyCommitButtonVisible = _isFlyoutCommitButtonVisible;
            }
            else
            {
                // A temporary flyout already showing is cut short and awaited until hidden before
                // this one replaces it.
                _autoHidingTaskCompletionSource.TrySetResult(true);
                await _draggableHidingCompletedTaskCompletionSource.Task;
            }

            _isTempFlyoutDisplaying = true;

            if (_isFlyoutVisible)
            {
                await HideDraggableAsync();
            }

            bool isComplete = await ShowFlyoutWithAutoHideAsync(comment);

            // Nothing is restored if no flyout was covered or if this message was cut short, since
            // the code that cut it short shows its own flyout. Only the call that raised the flag
            // clears it here.
            if (!_shouldRefly || isComplete)
            {
                if (!isTempFlyoutDisplayed)
                {
                    _isTempFlyoutDisplaying = false;
                }

                return;
            }

            // The timer ran out, so the covered flyout returns with its text and button state.
            ShowFlyout(_reflyComment, _reflyCommitButtonVisible);
            _isTempFlyoutDisplaying = false;
        }

        /// <summary>
        /// A pending source is kept, so every waiter on the same hide shares it. Only a completed
        /// one is replaced, and a null one is created.
        /// </summary>
        private void RefreshDraggableHidingCompletionTaskSource()
        {
            if (_draggableHidingCompletedTaskCompletionSource != default)
            {
                if (!_draggableHidingCompletedTaskCompletionSource.Task.Status
                    .Equals(TaskStatus.RanToCompletion))
                {
                    return;
                }
            }

            _draggableHidingCompletedTaskCompletionSource = new TaskCompletionSource<bool>();
        }

        private TaskCompletionSource<bool> RefreshAutoHidingCompletionTaskSource()
        {
            if ((_autoHidingTaskCompletionSource == default)
                || (_autoHidingTaskCompletionSource.Task.Status
                    .Equals(TaskStatus.RanToCompletion)))
            {
                _autoHidingTaskCompletionSource = new TaskCompletionSource<bool>();
            }

            return _autoHidingTaskCompletionSource;
        }

        /// <summary>
        /// Does nothing when no flyout is visible, so callers may call it unconditionally.
        /// </summary>
        private async Task HideDraggableAsync()
        {
            if (!_isFlyoutVisible)
            {
                return;
            }

            // The source is refreshed before visibility changes. Otherwise the view could report
            // the hide against the old, already completed source, and the await below would never
            // finish.
            RefreshDraggableHidingCompletionTaskSource();

            IsFlyoutVisible = false;

            await _draggableHidingCompletedTaskCompletionSource.Task.ConfigureAwait(false);
        }

        #endregion // Methods
    }
}
