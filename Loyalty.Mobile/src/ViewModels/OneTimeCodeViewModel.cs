/*
 * Shows a customer card's code as a barcode image and, for one-time codes, counts down its
 * remaining life. CommandHandlerAsync receives the card number and takes one of two paths. In
 * card-number mode it renders the card number itself in the configured format. Otherwise,
 * RequestCodeAsync fetches a code, ApplyCodeInfo clamps its lifetime and starts DisplayCountDown.
 * That loop ticks once per second and, on expiry, clears the image and raises CountDownIsExpired.
 * The sleep and resume handlers pause the loop through _timerPauseTaskCompletionSource and
 * subtract the time slept from the shared _countDownTimeSpan. A fresh request token source lets
 * late results from superseded requests be ignored.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;
using ZXing;

namespace Loyalty.Mobile.ViewModels
{
    public class OneTimeCodeViewModel : BarcodeViewModel
    {
        public event EventHandler CountDownIsExpired;

        protected CancellationTokenSource _timeCancellationTokenSource;
        private CancellationTokenSource _oneTimeCodeCancellationTokenSource;
        /// <summary>
        /// The timer loop awaits this task on every tick. Sleep replaces it with an uncompleted one
        /// to freeze the loop, and resume or a new code completes it.
        /// </summary>
        private TaskCompletionSource<bool> _timerPauseTaskCompletionSource = new TaskCompletionSource<bool>();

        protected string _lastRequestedCardNumber;
        /// <summary>
        /// Time left on the current code. The timer loop and the resume handler both read and write
        /// it.
        /// </summary>
        private TimeSpan _countDownTimeSpan;
        private DateTime _onSleepDateTime;

        private OneTimeCodeUpdateService _oneTimeCodeUpdateService;
        protected ISettings _settings;
        protected ILoyaltyCredentialsProvider _loyaltyConnectionProvider;

        protected int _concurrentBlocker = 0;
        protected bool _isConnetionChangedSubscribed;
        protected Func<Task> _onConnectedDelayFunc;

        private string _code;
        private string _countDown;
        private bool _isRefreshing;
        private bool _pullToRefreshCommandCanExecute;

        #region props

        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                SetProperty(ref _code, value);
            }
        }

        public string CountDown
        {
            get
            {
                return _countDown;
            }
            set
            {
                SetProperty(ref _countDown, value);
            }
        }

        public virtual bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        public virtual bool IsDisplayingFirstly { get; protected set; }

        public ICommand PullToRefreshCommand { get; }

        public OneTimeCodeViewModel AssociatedViewModel { get; }

        public bool PullToRefreshCommandCanExecute
        {
            get
            {
                return _pullToRefreshCommandCanExecute;
            }
            set
            {
                // Skips unchanged values so that ChangeCanExecute is not raised needlessly; a real
                // change makes the command re-query its CanExecute.
                if (_pullToRefreshCommandCanExecute.Equals(value))
                {
                    return;
                }

                SetProperty(ref _pullToRefreshCommandCanExecute, value);
                (PullToRefreshCommand as Command)?.ChangeCanExecute();
            }
        }

        #endregion

        public OneTimeCodeViewModel(IEnumerable<IBarcodeService> services,
            IOrientationService orientationService,
            IApplicationService applicationService,
            ICustomerProvider customerProvider,
            IViewNavigation viewNavigation,
            ISettings settings,
            ILoyaltyCredentialsProvider loyaltyConnectionProvider,
            ISettingsUpdateService settingsUpdateService,
            OneTimeCodeUpdateService oneTimeCodeUpdateService)
            : base(services, viewNavigation, customerProvider, orientationService, applicationService, settingsUpdateService)
        {
            _settings = settings;
            _loyaltyConnectionProvider = loyaltyConnectionProvider;

            _oneTimeCodeUpdateService = oneTimeCodeUpdateService;

            Title = AppResources.MyCard;

            IsDisplayingFirstly = false;

            AssociatedViewModel = this;
            // Set before the command exists, so the cast yields null and only the field changes.
            // Refresh stays disabled until a code request finishes.
            PullToRefreshCommandCanExecute = false;

            PullToRefreshCommand = new Command(
                async b => await PullToRefreshCommandHandlerAsync(b).ConfigureAwait(false),
                _ => PullToRefreshCommandCanExecute);

            IsCountDownVisible = true;
        }

        protected override void XApplicationProvider_SleepEvent(object sender, ApplicationSleepEventArgs e)
        {
            // Leaving the app restores the brightness that was saved before the code was shown.
            _brightnessService.SetBrightness(_normalBrightness, false);

            if (CustomerProvider.ShouldUseCardNumberInCode)
            {
                return;
            }

            // A new uncompleted source makes the countdown loop block at its next tick until
            // resume completes it.
            _timerPauseTaskCompletionSource = new TaskCompletionSource<bool>();
            _onSleepDateTime = e.SleepDateTime;
        }

        protected override void XApplicationProvider_ResumeEvent(object sender, ApplicationResumeEventArgs e)
        {
            _brightnessService.SetBrightness(1.0f, false);
            _isScreenHighlighted = true;

            if (CustomerProvider.ShouldUseCardNumberInCode)
            {
                return;
            }

            // Example: 90 s left and 30 s asleep gives 60 s, shown as "01:00". An exact match of
            // 90 s leaves zero, so the loop shows "00:00" once and then ends.
            var checkupDate = e.ResumeDateTime - _onSleepDateTime;

            if (checkupDate > _countDownTimeSpan)
            {
                // A cached code stays on screen while the device is offline.
                if (CustomerProvider.ShouldCacheOneTimeCode && !_connectivity.IsConnected)
                {
                    CountDown = default;

                    return;
                }

                // The code expired during sleep. The pause source stays uncompleted here, so the
                // old loop stays blocked.
                ImageSource = default;
                ResetDisplayOptions();
                CheckSplash();

                return;
            }

            _countDownTimeSpan -= checkupDate;
            SetCountDown(_countDownTimeSpan);

            _timerPauseTaskCompletionSource.TrySetResult(true);
        }

        protected override async Task CommandHandlerAsync(object parameter)
        {
            PullToRefreshCommandCanExecute = false;

            var cardNumber = parameter as string;
            if (string.IsNullOrEmpty(cardNumber))
            {
                IsRefreshing = false;
                SetSplash(AppResources.Warning, AppResources.OneTimeCodeMainCardIsNotSet);

                return;
            }

            // Saves the current brightness as normal only when it is not already raised, so that
            // full brightness is never recorded as normal.
            if (!_isScreenHighlighted)
            {
                _normalBrightness = _brightnessService.GetCurrentBrightness();
            }

            _lastRequestedCardNumber = cardNumber;

            if (CustomerProvider.ShouldUseCardNumberInCode)
            {
                SetIsLoading(true);

                if (_deviceService.Platform.Equals(PlatformTypes.IOs) || !IsDisplayingFirstly)
                {
                    await Task.Delay(100);
                }

                var format = CustomerProvider.CodeFormat;
                var codeTypeStr = _settingsUpdateService.Settings?.CodeType;

                // A settings code type that parses as a CodeFormat overrides the customer's
                // default format; an empty or unparsable value keeps the default.
                if (!string.IsNullOrEmpty(codeTypeStr) && Enum.TryParse(typeof(CodeFormat), codeTypeStr, out object codeType))
                {
                    format = (CodeFormat)codeType;
                }

                // Cancelling the previous source always leads to a new one, so callbacks of an
                // earlier request see a cancelled token and stay silent.
                _oneTimeCodeCancellationTokenSource?.Cancel();
                if (_oneTimeCodeCancellationTokenSource is null || _oneTimeCodeCancellationTokenSource.IsCancellationRequested)
                {
                    _oneTimeCodeCancellationTokenSource = new CancellationTokenSource();
                }

                await CommonFuncExtentions.WithTryAsync(
                    () => _oneTimeCodeUpdateService.GetActualCodeAsync(cardNumber),
                    info => DisplayData(format, cardNumber, _settingsUpdateService.Settings?.ErrorCorrectionLevel),
                    ex => ShowAlert(ex, _oneTimeCodeCancellationTokenSource.Token));

                _oneTimeCodeCancellationTokenSource.Cancel();

                SetIsLoading(false);

                Interlocked.Exchange(ref _concurrentBlocker, 0);

                return;
            }
            else if (!CustomerProvider.ShouldCacheOneTimeCode && !_connectivity.IsConnected)
            {
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }

                _onConnectedDelayFunc = RequestCodeAsync;

                SetSplash(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription);

                SetIsLoading(false);

                Interlocked.Exchange(ref _concurrentBlocker, 0);

                return;
            }

            await RequestCodeAsync().ConfigureAwait(false);

            async Task RequestCodeAsync()
            {
                // A request already in progress wins, and this call only stops the refresh
                // indicator.
                if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
                {
                    IsRefreshing = false;
                    return;
                }

                SetIsLoading(true);

                _oneTimeCodeCancellationTokenSource?.Cancel();
                if (_oneTimeCodeCancellationTokenSource is null || _oneTimeCodeCancellationTokenSource.IsCancellationRequested)
                {
                    _oneTimeCodeCancellationTokenSource = new CancellationTokenSource();
                }

                await CommonFuncExtentions.WithTryAsync(
                    () => _oneTimeCodeUpdateService.GetActualCodeAsync(cardNumber),
                    info =>
                        ApplyCodeInfo(info, _oneTimeCodeCancellationTokenSource.Token),
                    ex => ShowAlert(ex, _oneTimeCodeCancellationTokenSource.Token));

                SetIsLoading(false);
                IsRefreshing = false;

                // Pull-to-refresh becomes available once a request finishes, whether it succeeded
                // or failed.
                PullToRefreshCommandCanExecute = true;

                Interlocked.Exchange(ref _concurrentBlocker, 0);
            }

            void ApplyCodeInfo(OneTimeCodeInfoViewModel oneTimeCodeInfoViewModel, CancellationToken cancellationToken)
            {
                // Results from a superseded request are dropped.
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                // The display shows minutes and seconds only, so lifetimes of an hour or more are
                // clamped to 3599 s. For example, 4000 s shows as "59:59"; without the clamp, 3600
                // s would show as "00:00".
                var countDown = TimeSpan.FromSeconds(oneTimeCodeInfoViewModel.CountDown) >= TimeSpan.FromHours(1)
                    ? (int)(TimeSpan.FromHours(1) - TimeSpan.FromSeconds(1)).TotalSeconds
                    : oneTimeCodeInfoViewModel.CountDown;

                SetCountDown(TimeSpan.FromSeconds(countDown));

                // A cached code shown offline keeps its image with a blank countdown and no timer.
                if (CustomerProvider.ShouldCacheOneTimeCode && !_connectivity.IsConnected)
                {
                    CountDown = default;
                }
                else
                {
                    _timerPauseTaskCompletionSource.TrySetResult(true);
                    // The timer task is not awaited, so the code image is shown at once.
                    StartTimer(countDown).SuppressWarning();
                }

                DisplayData(oneTimeCodeInfoViewModel.CodeType, oneTimeCodeInfoViewModel.Code, oneTimeCodeInfoViewModel.ErrorCorrectionLevel);
            }
        }

        private void ShowAlert(Exception ex, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            // User cancellations reset the display without a splash; other errors show the
            // exception's own message or the generic receive-error text.
            if (!(ex is OperationCanceledByUserException))
            {
                if (ex is LoyaltyException lex)
                {
                    SetSplash(AppResources.Warning, lex.Message);
                }
                else
                {
                    SetSplash(AppResources.Warning, AppResources.DataReceiveError);
                }
            }

            ResetDisplayOptions();
            Unsubscribe();
        }

        private void CheckSplash()
        {
            // With no image left, a splash explains the one-time code; otherwise any splash is
            // hidden.
            if (ImageSource is null)
            {
                SetSplash(AppResources.OneTimeCodeSplashHeader, AppResources.OneTimeCodeSplashDescription);
            }
            else
            {
                IsSplashVisible = false;
            }
        }

        protected void ResetDisplayOptions()
        {
            _orientationService.SetPortrait();
            _brightnessService.SetBrightness(_normalBrightness, false);
            IsRotationDescriptionVisible = false;

            SetIsLoading(false);
        }

        private Task PullToRefreshCommandHandlerAsync(object b)
        {
            // Nothing to refresh until a card has been requested at least once.
            if (string.IsNullOrEmpty(_lastRequestedCardNumber))
            {
                return Task.CompletedTask;
            }

            IsRefreshing = true;

            return CommandHandlerAsync(_lastRequestedCardNumber);
        }

        private Task StartTimer(int countDown)
        {
            // Cancelling any running loop means only one loop decrements _countDownTimeSpan at a
            // time.
            _timeCancellationTokenSource?.Cancel();
            if (_timeCancellationTokenSource is null || _timeCancellationTokenSource.IsCancellationRequested)
            {
                _timeCancellationTokenSource = new CancellationTokenSource();
            }

            return DisplayCountDown(countDown, _timeCancellationTokenSource.Token);
        }

        private async Task DisplayCountDown(int countDown, CancellationToken token)
        {
            _countDownTimeSpan = TimeSpan.FromSeconds(countDown);

            // Zero is included: a start of 3 shows 00:03, 00:02, 00:01 and 00:00, then exits when
            // the span reaches -1.
            while (!token.IsCancellationRequested && _countDownTimeSpan.TotalSeconds >= 0)
            {
                if (_timerPauseTaskCompletionSource != null)
                {
                    await _timerPauseTaskCompletionSource.Task;
                }

                SetCountDown(_countDownTimeSpan);

                _countDownTimeSpan = _countDownTimeSpan.Subtract(TimeSpan.FromSeconds(1));

                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            // A cancelled loop was replaced or reset, so it must not clear the image or raise the
            // event.
            if (token.IsCancellationRequested)
            {
                return;
            }

            if (CustomerProvider.ShouldCacheOneTimeCode && !_connectivity.IsConnected)
            {
                CountDown = default;
            }
            else
            {
                ImageSource = default;
                ResetDisplayOptions();
                Unsubscribe();
                CheckSplash();
            }

            // Raised on natural expiry in both branches, including when a cached code stays on
            // screen.
            CountDownIsExpired?.Invoke(this, EventArgs.Empty);
        }

        private void SetCountDown(TimeSpan timeSpan)
        {
            // Only the Minutes and Seconds components are shown and hours are dropped, which is
            // why ApplyCodeInfo clamps lifetimes.
            CountDown = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
        }

        private void Connectivity_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            // Only a reconnect triggers the deferred request; disconnect events are ignored.
            if (!e.IsConnected)
            {
                return;
            }

            // Unsubscribing before the call makes the deferred action run once per subscription;
            // its task is not awaited.
            _isConnetionChangedSubscribed = false;
            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _onConnectedDelayFunc?.Invoke();
        }

        #region taliks may be overriden

        protected virtual void SetIsLoading(bool loading)
        {
            IsLoading = loading;
        }

        protected virtual void SetSplash(string header, string description)
        {
            SplashHeader = header;
            SplashDescription = description;

            IsSplashVisible = true;
        }

        #endregion

        public override async Task ResetAsync()
        {
            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _isConnetionChangedSubscribed = false;
            _timeCancellationTokenSource?.Cancel();
            _oneTimeCodeCancellationTokenSource?.Cancel();

            // Waits 300 ms after cancelling before the display is reset and the image cleared.
            await Task.Delay(300);

            ResetDisplayOptions();

            ImageSource = default;

            Unsubscribe();
        }

        public void ShowNoActiveCardSplash()
        {
            SetSplash(AppResources.Warning, AppResources.NoActiveCardFound);
        }

        /// <summary>
        /// Runs the same path as the command, with the value taken as the card number.
        /// </summary>
        public Task DisplayBarcodeImageAsync(string barcodeValue)
        {
            return CommandHandlerAsync(barcodeValue);
        }
    }
}
