/*
 * Shared logic for confirmation-code pages. After a code request succeeds, it records the request
 * time in settings and starts two timers: a code-lifetime timer that shows an expiry error, and a
 * resend countdown that keeps CanExecute false until the freeze period ends. The freeze length is
 * CustomerProvider.VerificationCodeFreezTime in minutes, and the remaining seconds can be
 * recomputed later from the stored time. Subclasses supply the validation handler and report
 * failures through RequestFailed, which fills the bound error text.
 */
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Settings.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels.Extensions;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public abstract class CodeValidationCommonViewModel : ExecutableViewModel
    {
        #region Fields

        protected IRemoteDataService _remoteDataService;
        protected IViewNavigation _viewNavigation;

        protected CancellationTokenSource _smsFreezCancellationTokenSource;
        protected CancellationTokenSource _codeLifetimeCancellationTokenSource;

        protected ISettings _settings;
        protected ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;

        #endregion

        public CodeValidationCommonViewModel(
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            ISettings settings,
            IViewNavigation viewNavigation,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider)
        {
            _viewNavigation = viewNavigation;
            _remoteDataService = remoteDataService;

            _settings = settings;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;

            CustomerProvider = customerProvider;

            Title = AppResources.ConfirmationCode;
            Seconds = AppResources.Sec.ToLower();

            // The command's enabled state reads ConfirmationCodeValidateCommandCanExecute, whose
            // setter calls ChangeCanExecute so bound controls query it again.
            ConfirmationCodeValidateCommand = new Command(
                async (x) => await ConfirmationCodeValidateCommandHandlerAsync(x).ConfigureAwait(false),
                (x) => ConfirmationCodeValidateCommandCanExecute);

            // Defaults to 4; the protected setter lets subclasses change it.
            DigitsCount = 4;
        }

        #region Propirties

        public ICustomerProvider CustomerProvider { get; private set; }

        public string Seconds { get; }
        public string Title { get; }

        #endregion Propirties

        #region Bindings

        protected int _concurrentBlocker;

        private int _smsFreezCountDown;

        public int SmsFreezCountDown
        {
            get => _smsFreezCountDown;
            protected set => SetProperty(ref _smsFreezCountDown, value);
        }

        private string _confirmationCodeError;

        public string ConfirmationCodeError
        {
            get => _confirmationCodeError;
            protected set => SetProperty(ref _confirmationCodeError, value);
        }

        private bool _isConfirmationCodeErrorVisible;

        public bool IsConfirmationCodeErrorVisible
        {
            get => _isConfirmationCodeErrorVisible;
            protected set => SetProperty(ref _isConfirmationCodeErrorVisible, value);
        }

        private bool _isCodeVerificationProcess;

        public bool IsCodeVerificationProcess
        {
            get => _isCodeVerificationProcess;
            protected set => SetProperty(ref _isCodeVerificationProcess, value);
        }

        private bool _isLoading;

        public virtual bool IsLoading
        {
            get => _isLoading;
            protected set => SetProperty(ref _isLoading, value);
        }

        public ICommand ConfirmationCodeValidateCommand { get; }

        private bool _confirmationCodeValidateCommandCanExecute;

        public virtual bool ConfirmationCodeValidateCommandCanExecute
        {
            get => _confirmationCodeValidateCommandCanExecute;
            protected set
            {
                SetProperty(ref _confirmationCodeValidateCommandCanExecute, value);
                (ConfirmationCodeValidateCommand as Command)?.ChangeCanExecute();
            }
        }

        public int DigitsCount { get; protected set; }

        #endregion Bindings

        protected abstract Task ConfirmationCodeValidateCommandHandlerAsync(object parameter);

        #region API methods

        /// <summary>
        /// Counts down from count seconds, updating SmsFreezCountDown once a second, while
        /// SetCanExecute keeps CanExecute false because the countdown is nonzero. For count 3 the
        /// property shows 3, 2, 1 about a second apart, then 0, and CanExecute returns to true. A
        /// zero or negative count skips the loop and re-enables at once.
        /// </summary>
        protected async Task StartConfirmationCodeRequestTimerAsync(int count)
        {
            SmsFreezCountDown = count;
            SetCanExecute(false);

            for (int i = count; i > 0; i--)
            {
                // Setting SmsFreezCountDown to 0 from elsewhere stops the countdown early.
                if (SmsFreezCountDown == 0)
                {
                    break;
                }

                SmsFreezCountDown = i;

                await Task.Delay(TimeSpan.FromSeconds(1));
            }

            SmsFreezCountDown = 0;

            SetCanExecute(true);
        }

        protected void SetCanExecute(bool external)
        {
            // CanExecute is true only when no countdown is running and the caller allows it.
            this.CanExecute = (SmsFreezCountDown == 0) && external;
        }

        /// <summary>
        /// Leaves a live source untouched and creates a new one only when none exists or the
        /// current one is already cancelled.
        /// </summary>
        protected void RefreshSmsFreezCancellationTokenSource()
        {
            if (_smsFreezCancellationTokenSource != null && !_smsFreezCancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            _smsFreezCancellationTokenSource?.Cancel();
            _smsFreezCancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Cancels any running lifetime timer before replacing the source, so only the newest
        /// code's timer can raise the expiry error.
        /// </summary>
        protected void RefreshCodeLifetimeCancellationTokenSource()
        {
            _codeLifetimeCancellationTokenSource?.Cancel();
            _codeLifetimeCancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Waits codeValidSeconds seconds, then shows the expired-code error unless the token was
        /// cancelled. Cancelling during a wait makes Task.Delay throw, so the error is not set in
        /// that case either. A value of zero or less shows the error immediately.
        /// </summary>
        protected async Task StartCodeLifetimeTimer(int codeValidSeconds, CancellationToken token)
        {
            for (int i = codeValidSeconds; i > 0; i--)
            {
                if (token.IsCancellationRequested)
                {
                    break;
                }

                await Task.Delay(TimeSpan.FromSeconds(1), token);
            }

            if (token.IsCancellationRequested)
            {
                return;
            }

            ConfirmationCodeError = AppResources.SentVerificationCodeIsNoLongerValidPleaseRerequest;
            IsConfirmationCodeErrorVisible = true;
        }

        protected void ConfirmationCodeRequestSucceeded(int codeValidSeconds)
        {
            IsConfirmationCodeErrorVisible = false;

            // Stored in UTC to match the UTC now that GetConfirmationCodeRequestDelay subtracts
            // from.
            DateTime now = DateTime.Now.ToUniversalTime();
            _settings.AddOrUpdateValue("confirmation-code-requested-date", now);

            // The source is refreshed before the timer starts so that the timer gets the new token
            // and any previous timer is cancelled.
            RefreshCodeLifetimeCancellationTokenSource();

            StartCodeLifetimeTimer(codeValidSeconds, _codeLifetimeCancellationTokenSource.Token).SuppressWarning();

            // Because it uses the same now saved above, this is about the full freeze period, for
            // example roughly 120 for a two-minute freeze.
            int codeDelay = GetConfirmationCodeRequestDelay(now);

            StartConfirmationCodeRequestTimerAsync(codeDelay).SuppressWarning();
        }

        protected void RequestFailed(Exception ex, string defaultMessage)
        {
            // Cancellation by the user shows no error.
            if (ex is OperationCanceledByUserException)
            {
                return;
            }

            if (ex is LoyaltyException loyaltyException)
            {
                ConfirmationCodeError = loyaltyException.Message;
            }
            else
            {
                ConfirmationCodeError = defaultMessage;
            }

            IsConfirmationCodeErrorVisible = true;
        }

        /// <summary>
        /// Uses the stored request time, or DateTime.MinValue when none is stored.
        /// </summary>
        protected int GetConfirmationCodeRequestDelay()
        {
            DateTime requesteDate = _settings.GetValueOrDefault("confirmation-code-requested-date", DateTime.MinValue);

            return GetConfirmationCodeRequestDelay(requesteDate);
        }

        /// <summary>
        /// Returns the seconds left until the freeze ends: request time plus freeze minutes, minus
        /// now. With a 2-minute freeze and a request 30 seconds ago, -(30 - 120) gives 90; once the
        /// freeze has passed, the value is negative.
        /// </summary>
        protected int GetConfirmationCodeRequestDelay(DateTime requesteDate)
        {
            int delta = (int)-(DateTime.Now.ToUniversalTime() - requesteDate.AddSeconds(TimeSpan.FromMinutes(CustomerProvider.VerificationCodeFreezTime).TotalSeconds)).TotalSeconds;

            return delta;
        }

        #endregion API methods
    }
}
