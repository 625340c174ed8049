/*
 * Runs the SMS verification-code step: it resends the code, checks the code the user typed, and
 * then sends the user to the next screen based on the server's reply. Resend and validation share
 * the inherited _concurrentBlocker flag, so only one server request runs at a time. If validation
 * is tried while offline, the send is stored in _onConnectedDelayFunc and a one-time
 * ConnectivityChanged handler runs it once the connection returns. ConfirmationCodeInfo must be
 * assigned before either command runs, because both read the phone number and the remote service
 * from it.
 */
using Loyalty.Mobile.Infrastructure.Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Xamarin.Forms.Internals;
using Loyalty.Mobile.Views.Infrastructure;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels.Models;
using Xamarin.Forms;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Profile;
using Plugin.Settings.Abstractions;
using AutoMapper;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using System.Threading;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Autofac;
using Loyalty.Mobile.ViewModels.CardActivities;
using Loyalty.Mobile.Resources;
using Plugin.Connectivity.Abstractions;

namespace Loyalty.Mobile.ViewModels
{
    public class VerificationCodeViewModel : CodeValidationCommonViewModel
    {
        private IMapper _mapper;
        private IBuildInfoService _buildInfoService;
        private ISecureStorage _secureStorage;
        private IMironorCredentialsProvider _mironorCredentialsProvider;
         private RemoteProvider _remoteProvider;
        private ILifetimeScope _lifetimeScope;
        private readonly IUserPreferencesUpdateService _userPreferencesUpdateService;
        /// <summary>
        /// Set while Connectivity_ConnectivityChanged is attached, so repeated offline attempts
        /// never attach it twice; ResetViewModel and the handler itself clear it.
        /// </summary>
        protected bool _isConnetionChangedSubscribed;
        /// <summary>
        /// Holds the send that is waiting for the connection to return; a successful resend clears
        /// it.
        /// </summary>
        protected Func<Task> _onConnectedDelayFunc;
        /// <summary>
        /// Counts failed verifications; it is reset to zero only after a successful resend, and
        /// reaching TryCountVerification resets the screen.
        /// </summary>
        private int _tryCount = 0;
        private ConfirmationCodeInfo _confirmationCodeInfo;
        private bool _isSplashVisible;

        private string _splashHeader;

        private string _splashDescription;

        /// <summary>
        /// Assigning a value starts the code-lifetime handling from value.LifeTime, so the value
        /// must not be null.
        /// </summary>
        public ConfirmationCodeInfo ConfirmationCodeInfo 
        {
            get => _confirmationCodeInfo;
            set
            {
                _confirmationCodeInfo = value;
                ConfirmationCodeRequestSucceeded(value.LifeTime);

                // In demo mode the expected digit count becomes the length of this fixed literal,
                // which is nine characters.
                if (value.IsDemo)
                {
                    DigitsCount = "046729138".Length;
                }
            }

        }

        public ICommand LeftToolbarViewCommand { get; }

        public virtual bool IsSplashVisible
        {
            get => _isSplashVisible;
            set
            {
                SetProperty(ref _isSplashVisible, value);
            }
        }

        public virtual string SplashHeader
        {
            get => _splashHeader;
            set
            {
                SetProperty(ref _splashHeader, value);
            }
        }

        public virtual string SplashDescription
        {
            get => _splashDescription;
            set
            {
                SetProperty(ref _splashDescription, value);
            }
        }

        /// <summary>
        /// Keeps the injected services; only the customer provider, settings and navigation are
        /// passed to the base class.
        /// </summary>
        public VerificationCodeViewModel(IViewNavigation viewNavigation, IBuildInfoService buildInfoService, ICustomerProvider customerProvider, ISettings settings, ISecureStorage secureStorage,
            IMapper mapper, IRegistrationCredentialsProvider registrationCredentialsProvider, ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IMironorCredentialsProvider mironorCredentialsProvider, ILifetimeScope lifetimeScope, IUserPreferencesUpdateService userPreferencesUpdateService, RemoteProvider remoteProvider)
                : base(customerProvider, null, settings, viewNavigation, null)
        {
            _secureStorage = secureStorage;
            _mapper = mapper;
            _mironorCredentialsProvider = mironorCredentialsProvider;
            _buildInfoService = buildInfoService;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;
            _remoteProvider = remoteProvider;

            _lifetimeScope = lifetimeScope;

            _userPreferencesUpdateService = userPreferencesUpdateService;

            LeftToolbarViewCommand = new Command(LeftToolbarViewCommandHandler);
        }

        protected async override Task CommandHandlerAsync(object b)
        {
            // Atomically claims the shared blocker, so a second tap during a resend or a
            // validation returns at once.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
            {
                return;
            }
            
            if (!_connectivity.IsConnected)
            {
                // The blocker is released before this early return; without it, every later tap
                // would be ignored.
                Interlocked.Exchange(ref _concurrentBlocker, 0);
                _viewNavigation.DisplayAlert(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription, AppResources.Ok);
                return;
            }

            IsLoading = true;
            // Asks the server to send a new code. On success the pending offline send is dropped,
            // the failure count restarts, and the lifetime timer restarts, using 1 if the reply is
            // null.
            await Extensions.CommonFuncExtentions.WithTryAsync(() => ConfirmationCodeInfo.RemoteDataService.CheckPhoneNumber(ConfirmationCodeInfo.PhoneNumber, _buildInfoService.GetVersion(), CustomerProvider.ApplicationId, CancellationToken.None),
            dto =>
            {
                _onConnectedDelayFunc = null;
                _tryCount = 0;
                ConfirmationCodeRequestSucceeded(dto?.LifeTime ?? 1);
            },
                ex =>
                {
                    RequestFailed(ex, AppResources.VerificationCodeResendRequestFaild);
                });

            // These run after either outcome, so the loading indicator and the blocker are always
            // released.
            IsLoading = false;
            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }

        protected async override Task ConfirmationCodeValidateCommandHandlerAsync(object parameter)
        {
            var code = parameter as string;

            // Any parameter that is not a string is ignored.
            if (code == null) return;

            if (!_connectivity.IsConnected)
            {
                // The flag keeps repeated offline submissions from attaching the handler more than
                // once.
                if(!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }
                
                // The local function captures code, so the same digits are sent when the
                // connection returns.
                _onConnectedDelayFunc = SendVerificationCodeAsync;
                _viewNavigation.DisplayAlert(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription, AppResources.Ok);
                return;
            }

            await SendVerificationCodeAsync().ConfigureAwait(false);

            // The blocker check lives inside the local function, so a deferred send from the
            // connectivity handler is guarded too.
            async Task SendVerificationCodeAsync()
            {
                if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
                {
                    return;
                }
                IsCodeVerificationProcess = true;

                await Extensions.CommonFuncExtentions.WithTryAsync(() => ConfirmationCodeInfo.RemoteDataService.CheckVerificationCode(ConfirmationCodeInfo.PhoneNumber, code, _buildInfoService.GetVersion(), CustomerProvider.ApplicationId, CancellationToken.None),
                async dto =>
                {
                    // A null reply throws before any setting, token or navigation is changed.
                    if (dto == null)
                    {
                        throw new Exception(AppResources.UserIsNotFound);
                    }

                    // Demo mode sets the global demo flag and hands the remote provider a freshly
                    // resolved data service.
                    if (ConfirmationCodeInfo.IsDemo)
                    {
                        AutofacSettings.IsDemo = true;
                        _remoteProvider.RaiseOnRemoteChanged(_lifetimeScope.Resolve<IRemoteDataService>());
                    }

                    _remoteProvider.RaiseOnStopRemoteObserving();

                    // The code has been accepted, so the lifetime and SMS-freeze countdowns are
                    // stopped.
                    _codeLifetimeCancellationTokenSource?.Cancel();
                    _smsFreezCancellationTokenSource?.Cancel();

                    // A missing CardActivity counts as enabled. The value is kept in a variable
                    // because it also picks the card-registration screen below.
                    bool virtualCardBindingActivityEnabled = dto.CardActivity?.VirtualCardBindingActivityEnabled ?? true;

                    _userPreferencesUpdateService.Set(new UserPreferencesViewModel() 
                    {
                        VirtualCardBindingActivityEnabled = virtualCardBindingActivityEnabled,
                        PhysicalCardBindingActivityEnabled = dto.CardActivity?.PhysicalCardBindingActivityEnabled ?? true
                    });

                    _settings.AddOrUpdateValue("is-discount-card-exist", dto.ExistDiscountCard);

                    #region proxy credentials

                    // The phone number and proxy token are stored only when the reply carries a
                    // non-empty token.
                    if (!string.IsNullOrEmpty(dto.MpServerToken))
                    {
                        await _secureStorage.SetAsync("phone", ConfirmationCodeInfo.PhoneNumber);
                        await _mironorCredentialsProvider.SetTokenAsync(dto.MpServerToken, true);
                    }

                    #endregion proxy credentials

                    #region loyalty system credentials
                    // With no customer fields left to fill, the worksheet counts as filled and
                    // loyalty credentials are stored. For example, if ExistDiscountCard is false
                    // and the virtual flag is false, the user is taken to physical card
                    // registration.
                    if (dto.Customer is null || !dto.Customer.Any())
                    {
                        _settings.AddOrUpdateValue("is-worksheet-filled", true);
                        _loyaltyCredentialsProvider.SetUrl(dto.LoyaltyUrl);
                        await _loyaltyCredentialsProvider.SetTokenAsync(dto.LoyaltyToken, dto.ExistDiscountCard);

                        if (dto.ExistDiscountCard)
                        {
                            _viewNavigation.Navigate<HomeTabbedViewModel>();
                        }
                        else
                        {
                            if (virtualCardBindingActivityEnabled)
                            {
                                var cardActivityVM = (CardActivityRegistrationViewModel)_viewNavigation.Navigate<CardActivityRegistrationViewModel>();
                                cardActivityVM.InitLoyaltyCredentials(dto.LoyaltyToken);
                            }
                            else 
                            {
                                // The callback gets the new page's view model and turns off its
                                // back button before the credentials are passed in.
                                var cardActivityVM = (PhysicalCardRegistrationViewModel)_viewNavigation.Navigate<PhysicalCardRegistrationViewModel>(obj =>
                                {
                                    if (obj is PhysicalCardRegistrationViewModel viewmodel)
                                    {
                                        viewmodel.BackButtonCanExecute = false;
                                    }
                                    return Task.CompletedTask;
                                });
                                cardActivityVM.InitLoyaltyCredentials(dto.LoyaltyToken);
                            }
                            
                        }
                    }
                    else
                    {
                        // The server returned customer fields, so they are mapped to property view
                        // models and the profile registration screen opens.
                        var mappedPropertyViewModels = _mapper.Map<IEnumerable<PropertyViewModel>>(dto.Customer);
                        var navigatedViewModel = (ProfileRegistrationViewModel)_viewNavigation.Navigate<ProfileRegistrationViewModel>();

                        if (mappedPropertyViewModels is not null)
                        {
                            // The AdministrativeArea choices are sorted by Name. The sequence is
                            // turned into a list so the sorted entry stays at its original index,
                            // for example index 2 stays at 2.
                            if (mappedPropertyViewModels.Any(x => x.Id == "AdministrativeArea"))
                            {
                                var administrativeAreaViewModel = mappedPropertyViewModels.FirstOrDefault(x => x.Id.Equals("AdministrativeArea")) as EnumPropertyViewModel;
                                var indexOfAdministrativeProperty = mappedPropertyViewModels.IndexOf(administrativeAreaViewModel);

                                // A null Values is treated as empty, so the sort is skipped.
                                if ((administrativeAreaViewModel.Values?.Count() ?? 0) != 0)
                                {
                                    administrativeAreaViewModel.Values = administrativeAreaViewModel.Values.OrderBy(item => item.Name).ToList();
                                    var copy = mappedPropertyViewModels.ToList();
                                    copy[indexOfAdministrativeProperty] = administrativeAreaViewModel;
                                    mappedPropertyViewModels = copy;
                                }
                            }

                            // Only required fields are passed on. Any read-only string field that
                            // arrived empty becomes editable, so the user can fill it in.
                            IEnumerable<PropertyViewModel> requiredProperties = mappedPropertyViewModels.Where(x => x.IsRequired).ToList();
                            requiredProperties.OfType<StringPropertyViewModel>().ForEach(x =>
                            {
                                if (x.ReadOnly && string.IsNullOrEmpty(x.StringValue))
                                {
                                    x.ReadOnly = false;
                                }
                            });

                            // Hands over the required fields, both registration tokens and the
                            // card flags; the virtual flag again defaults to true when
                            // CardActivity is missing.
                            navigatedViewModel?.Init(requiredProperties, dto.MpServerToken, dto.LoyaltyRegistrationToken, dto.ExistDiscountCard, dto.CardActivity?.VirtualCardBindingActivityEnabled ?? true);

                        }
                    }
                    #endregion
                },
                async ex =>
                {
                    // For example, with TryCountVerification set to 3, the first two failures show
                    // the validation message and the third resets the screen.
                    _tryCount++;
                    if (_tryCount == ConfirmationCodeInfo.TryCountVerification)
                    {
                        await ResetViewModel().ConfigureAwait(false);
                    }
                    else
                    {
                        RequestFailed(ex, AppResources.ConfirmationCodeValidationFailedMessage);
                    }
                });

                // Runs after success or failure, so a new validation or resend can start.
                Interlocked.Exchange(ref _concurrentBlocker, 0);
                IsCodeVerificationProcess = false;
            }
        }

        /// <summary>
        /// This is async void because Command takes a synchronous action, and it simply awaits the
        /// reset.
        /// </summary>
        private async void LeftToolbarViewCommandHandler(object parameter)
        {
            await ResetViewModel().ConfigureAwait(false);
        }

        private async Task ResetViewModel()
        {
            // Unsubscribing is harmless if the handler was never attached.
            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _isConnetionChangedSubscribed = false;
            Interlocked.Exchange(ref _concurrentBlocker, 0);

            // Both countdowns are cancelled before navigating back one page; loading and splash
            // are cleared 300 ms after that navigation completes.
            _smsFreezCancellationTokenSource?.Cancel();
            _codeLifetimeCancellationTokenSource?.Cancel();

            await _viewNavigation.BackwardAsync(1);

            await Task.Delay(300);

            IsLoading = false;
            IsSplashVisible = false;
        }

        protected async void Connectivity_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            // Disconnect events are ignored; the handler stays attached until a connection is
            // reported.
            if (!e.IsConnected) return;
      
            // Detaching first means the deferred send runs once per subscription, even if more
            // connect events arrive while it is awaited.
            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _isConnetionChangedSubscribed = false;
            IsLoading = true;
            IsSplashVisible = false;

            // If nothing was deferred, only the loading indicator flickers on and off.
            if (_onConnectedDelayFunc != null)
                await _onConnectedDelayFunc.Invoke().ConfigureAwait(false);

            IsLoading = false;
        }
    }
}
