/*
 * Checks a card number and a user-entered verification value through the remote data service and,
 * on success, records in settings that a discount card exists. The abstract base owns the shared
 * flow. Typing a value enables the command, and the command hides the keyboard and checks
 * connectivity before calling ExecuteCommandAsync. That method takes a token from the subclass
 * hook GetTokenAsync and sends the outcome either to OnBoundSuccessfullyAsync or to a warning
 * alert. The two subclasses differ in where the token comes from and where they navigate
 * afterwards, while an interlocked flag from the base class stops two checks from overlapping.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Views.Infrastructure;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.CardActivities
{
    /// <summary>
    /// Subclasses supply only the token and the after-success and after-cancel steps; the command,
    /// the connectivity handling and the request are shared here.
    /// </summary>
    public abstract class BindCardCommonViewModel : WebServiceViewModel
    {
        protected IViewNavigation _viewNavigation;
        private bool _canCheckCardVerificationValueExecute;
        private string _verificationValue;

        public bool CanCheckCardVerificationValueExecute
        {
            get => _canCheckCardVerificationValueExecute;
            set
            {
                // ChangeCanExecute runs after SetProperty so the bound Command re-reads its
                // can-execute state only once the new value is stored.
                this.SetProperty(ref _canCheckCardVerificationValueExecute, value);
                (Command as Command).ChangeCanExecute();
            }
        }

        public string VerificationValue
        {
            get => _verificationValue;
            set
            {
                this.SetProperty(ref _verificationValue, value);
                // A null or empty entry disables the command; any other text, even whitespace,
                // enables it.
                CanCheckCardVerificationValueExecute = !string.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// Nothing in these classes assigns it, so it must be set before the command runs; it is
        /// sent unchanged with the verification value.
        /// </summary>
        public string CardNumber { get; set; }
        public ICommand GoBackCommand { get; }
        public string Title { get; }
        public string Description { get; set; }

        protected BindCardCommonViewModel(
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IViewNavigation viewNavigation,
            ISettings settings,
            ICredentialsProvider connectionProvider)
            : base(customerProvider, remoteDataService, settings, connectionProvider)
        {
            _viewNavigation = viewNavigation;

            Title = Resources.AppResources.CardCode;
            CommandText = Resources.AppResources.Activate;
            GoBackCommand = new Command(async x => await GoBackCommandHandler(x).ConfigureAwait(false));
        }

        /// <summary>
        /// Offline, it subscribes once to connectivity changes, stores the pending check and shows
        /// an alert instead of sending; online, it sends at once.
        /// </summary>
        protected override async Task CommandHandlerAsync(object obj)
        {
            _deviceService.HideSoftInput();
            await Task.Delay(100); // Thanks to slow HideSoftInput realization.

            if (!_connectivity.IsConnected)
            {
                // The flag keeps repeated taps while offline from attaching the handler more than
                // once.
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }
                // The lambda reads VerificationValue when it runs, not now, so text edited while
                // offline is what gets sent.
                _onConnectedDelayFunc = () => ExecuteCommandAsync(VerificationValue);
                _viewNavigation.DisplayAlert(Resources.AppResources.InternetConnectionIsLost, Resources.AppResources.InternetConnectionLostDescription, Resources.AppResources.Ok);

                return;
            }

            await ExecuteCommandAsync(VerificationValue).ConfigureAwait(false);
        }

        protected abstract Task<string> GetTokenAsync();

        /// <summary>
        /// The default success step only records the card in settings; both overrides navigate
        /// first and then call it.
        /// </summary>
        protected virtual Task OnBoundSuccessfullyAsync()
        {
            _settings.AddOrUpdateValue("is-discount-card-exist", true);
            return Task.CompletedTask;
        }

        protected virtual Task OnBindCanceledAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Besides going back one page, it detaches the connectivity handler, clears the
        /// concurrency flag and turns loading off.
        /// </summary>
        protected virtual async Task GoBackCommandHandler(object obj)
        {
            await _viewNavigation.BackwardAsync(1);
            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            Interlocked.Exchange(ref _concurrentBlocker, 0);
            SetIsLoading(false);
        }

        private async Task ExecuteCommandAsync(string verificationValue)
        {
            // Exchange returns the previous value: 0 means this call took the flag, and 1 means a
            // check is already running, so this one is dropped.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
            {
                return;
            }
            SetIsLoading(true);

            var token = await GetTokenAsync();
            // The request, a success handler and an exception handler are passed together, with no
            // cancellation token.
            await Extensions.CommonFuncExtentions.WithTryAsync(
                () => _remoteDataService.
                    CheckPhysicalCardVerificationValueAsync(
                        CardNumber,
                        verificationValue,
                        _credentialsProvider.Url,
                        token,
                        CustomerProvider.ApplicationId,
                        CancellationToken.None),
                async () => await OnBoundSuccessfullyAsync().ConfigureAwait(false),
                ex =>
                {
                    // Loading is cleared on every failure, including a user cancellation that
                    // shows no alert.
                    SetIsLoading(false);
                    if (ex is OperationCanceledByUserException)
                    {
                        return;
                    }

                    // A LoyaltyException's message is shown as it is; any other exception gets the
                    // generic registration error text.
                    if (ex is LoyaltyException lyaEx)
                    {
                        _viewNavigation.DisplayAlert(Resources.AppResources.Warning, lyaEx.Message, Resources.AppResources.Ok);
                    }
                    else
                    {
                        _viewNavigation.DisplayAlert(Resources.AppResources.Warning, Resources.AppResources.PhysicCardRegistrationError, Resources.AppResources.Ok);
                    }
                });

            // Reached after either outcome, releasing the flag for the next attempt.
            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }
    }

    /// <summary>
    /// Used during registration, where the token is handed in through InitLoyaltyCredentials
    /// instead of being read from the provider.
    /// </summary>
    public class BindCardRegistrationViewModel : BindCardCommonViewModel
    {
        private string _token;
        public BindCardRegistrationViewModel(ICustomerProvider customerProvider,
                                     IRemoteDataService remoteDataService,
                                     IViewNavigation viewNavigation,
                                     ISettings settings,
                                     ILoyaltyCredentialsProvider loyaltyConnectionProvider)
            : base(customerProvider, remoteDataService, viewNavigation, settings, loyaltyConnectionProvider)
        {
        }

        /// <summary>
        /// Must run before the command, otherwise GetTokenAsync yields null.
        /// </summary>
        public void InitLoyaltyCredentials(string token)
        {
            _token = token;
        }
        /// <summary>
        /// Marks the provider applicable when it is a loyalty provider, opens the home tabs, then
        /// stores the card setting through the base.
        /// </summary>
        protected override async Task OnBoundSuccessfullyAsync()
        {
            (_credentialsProvider as ILoyaltyCredentialsProvider)?.SetApplicable(true);

            _viewNavigation.Navigate<HomeTabbedViewModel>();
            await base.OnBoundSuccessfullyAsync();
        }

        protected override Task OnBindCanceledAsync()
        {
            return _viewNavigation.BackwardAsync(2);
        }

        protected override Task<string> GetTokenAsync()
        {
            return Task.FromResult(_token);
        }
    }
    /// <summary>
    /// The token here is read from the loyalty credentials provider.
    /// </summary>
    public class BindCardViewModel : BindCardCommonViewModel
    {
        public BindCardViewModel(ICustomerProvider customerProvider,
                                     IRemoteDataService remoteDataService,
                                     IViewNavigation viewNavigation,
                                     ISettings settings,
                                     ILoyaltyCredentialsProvider loyaltyConnectionProvider)
            : base(customerProvider, remoteDataService, viewNavigation, settings, loyaltyConnectionProvider)
        {

        }
        protected override Task OnBoundSuccessfullyAsync()
        {
            _viewNavigation.Navigate<CardTabbedViewModel>(async (viewModel) =>
            {
                if (viewModel is CardTabbedViewModel cardTabbedViewModel)
                {
                    // UpdateAsync is called only after the tab view model signals that its
                    // initialization is complete.
                    await cardTabbedViewModel.InitializationTaskCompletion.Task;
                    await cardTabbedViewModel.AssociatedViewModel.UpdateAsync();
                }
            });

            return base.OnBoundSuccessfullyAsync();
        }

        protected override Task OnBindCanceledAsync()
        {
            _viewNavigation.Navigate<CardTabbedViewModel>();

            return base.OnBindCanceledAsync();
        }

        protected override Task<string> GetTokenAsync()
        {
            // Any other provider type yields a null token, which is still sent with the request.
            if (_credentialsProvider is ILoyaltyCredentialsProvider loyaltyCredentialsProvider)
            {
                return loyaltyCredentialsProvider.GetTokenAsync();
            }
            return Task.FromResult<string>(null);
        }
    }
}
