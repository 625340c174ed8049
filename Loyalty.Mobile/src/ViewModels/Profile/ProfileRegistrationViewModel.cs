/*
 * Drives the registration form. Init stores tokens and card flags, then builds the list: a
 * description label, an optional promo code field, the base properties and a continue item.
 * Continue hides the keyboard and, when offline, subscribes to connectivity changes and stores the
 * upload as the deferred action; online it uploads at once. The upload sends valid fields with
 * tokens, promo code, version and application id. On success it stores the loyalty URL and token
 * and navigates by card flags. A shared blocker flag keeps two uploads from overlapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.TabbedViewModels;
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings.Abstractions;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.Services.DTOs;
using System.Threading;
using Loyalty.Mobile.ViewModels.CardActivities;
using Loyalty.Mobile.Exceptions;
using MvvmHelpers;

namespace Loyalty.Mobile.ViewModels.Profile
{
    public class ProfileRegistrationViewModel : CommonProfileViewModel
    {
        #region Private variables

        private string _mpServerToken;
        private string _loyaltyRegistrationToken;

        private StringPropertyViewModel _promotionCodeProperty;

        private LabelPropertyViewModel _labelPropertyViewModel;
        private ContinuePropertyViewModel _continuePropertyViewModel;

        private readonly IBuildInfoService _buildInfoService;
        /// <summary>
        /// Chooses the post-registration screen and is passed along when the loyalty token is
        /// stored.
        /// </summary>
        private bool _isCardExist;
        private bool _virtualCardBindingActivityEnabled;

        private ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;

        #endregion

        #region Public properties

        public string Description { get; }

        public CommonProfileViewModel AssociatedViewModel { get; }

        protected override bool _isAutorization => true;

        #endregion

        public ProfileRegistrationViewModel(
            IBuildInfoService buildInfoService,
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IViewNavigation viewNavigation,
            IMapper mapper,
            ISettings settings,
            ISettingsUpdateService settingsUpdateService,
            IRegistrationCredentialsProvider registrationConnectionProvider,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            ChooseDateViewModel chooseDateViewModel,
            ChooseEnumViewModel chooseEnumViewModel)
            : base(
            customerProvider,
            remoteDataService,
            mapper,
            settings,
            settingsUpdateService,
            viewNavigation,
            registrationConnectionProvider,
            chooseDateViewModel,
            chooseEnumViewModel)
        {
            _buildInfoService = buildInfoService;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;

            Title = AppResources.Registration;
            Description = AppResources.RegistrationDescription;
            IsBottomSafeAreaActive = true;
            AssociatedViewModel = this;
        }

        /// <summary>
        /// Tokens and flags are stored before the properties are built, because the upload reads
        /// them later.
        /// </summary>
        public void Init(IEnumerable<PropertyViewModel> properties, string mpServerToken, string loyaltyRegistrationToken, bool existCard, bool virtualCardBindingActivityEnabled)
        {
            _mpServerToken = mpServerToken;
            _loyaltyRegistrationToken = loyaltyRegistrationToken;
            _isCardExist = existCard;
            _virtualCardBindingActivityEnabled = virtualCardBindingActivityEnabled;
            InitProperties(properties);
        }

        protected override void AddProperties(IEnumerable<PropertyViewModel> properties)
        {
            // The promo property is always created, even when hidden, because the upload reads its
            // StringValue; when hidden it stays unedited.
            _promotionCodeProperty = new NonRequiredStringRegistrationPropertyViewModel() { Name = AppResources.EnterPromocode };
            _labelPropertyViewModel = new LabelPropertyViewModel() { Name = Description };

            Properties.Add(_labelPropertyViewModel);

            if (CustomerProvider.IsPromocodeVisible)
            {
                Properties.Add(_promotionCodeProperty);
            }

            base.AddProperties(properties);

            // Added last so the continue item sits after every form field.
            _continuePropertyViewModel = new ContinuePropertyViewModel(Properties);
            _continuePropertyViewModel.ContinueRequest += ContinuePropertyViewModel_ContinueRequest;
            Properties.Add(_continuePropertyViewModel);
        }

        private async void ContinuePropertyViewModel_ContinueRequest(object sender, EventArgs e)
        {
            _deviceService.HideSoftInput();
            await Task.Delay(100);

            if (!_connectivity.IsConnected)
            {
                // The flag stops repeated offline taps from adding duplicate connectivity
                // handlers; each tap only re-stores the same deferred upload.
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }

                _onConnectedDelayFunc = UploadRegistrationAsync;

                _viewNavigation.DisplayAlert(AppResources.InternetConnectionIsLost,
                                             AppResources.InternetConnectionLostDescription,
                                             AppResources.Ok);

                return;
            }

            await UploadRegistrationAsync().ConfigureAwait(false);
        }

        private async Task UploadRegistrationAsync()
        {
            // Exchange sets the blocker to 1 and returns the old value; a nonzero old value means
            // an upload is already running, so a double tap returns here.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
            {
                return;
            }

            SetIsLoading(true);

            // UI-only items are not uploaded as fields; the promo code travels as its own
            // argument.
            var nonServiceProperties = new List<PropertyViewModel>()
            {
                _labelPropertyViewModel,
                _promotionCodeProperty,
                _continuePropertyViewModel
            };

            // Invalid properties are silently left out rather than blocking the upload.
            var filledViewModels = Properties
                .Except(nonServiceProperties)
                .Where(x => x.IsValid);

            var dtos = _mapper.Map<IEnumerable<UploadingPropertyDTO>>(filledViewModels);

            // Deferred call passed to WithTryAsync, with CancellationToken.None, so this upload is
            // not cancellable from here.
            Func<Task<SuccessRegistrationDTO>> upload = () => _remoteDataService.UploadRegistrationProperties(_mpServerToken, _loyaltyRegistrationToken, _promotionCodeProperty.StringValue, _buildInfoService.GetVersion(), dtos, CustomerProvider.ApplicationId, CancellationToken.None);

            await upload
                .WithTryAsync(async dto =>
                {
                    // A null result ends without storing credentials, navigating or alerting.
                    if (dto == null)
                    {
                        return;
                    }
                    _settings.AddOrUpdateValue("is-worksheet-filled", true);
                    _loyaltyCredentialsProvider.SetUrl(dto.LoyaltyUrl);
                    await _loyaltyCredentialsProvider.SetTokenAsync(dto.LoyaltyToken, _isCardExist);
                    // An existing card goes home. Otherwise the virtual card binding screen opens
                    // if enabled, else physical card registration with its back button disabled;
                    // both receive the loyalty token.
                    if (_isCardExist)
                    {
                        _viewNavigation.Navigate<HomeTabbedViewModel>();
                    }
                    else if (_virtualCardBindingActivityEnabled)
                    {
                        ((CardActivityRegistrationViewModel)_viewNavigation
                            .Navigate<CardActivityRegistrationViewModel>())
                            .InitLoyaltyCredentials(dto.LoyaltyToken);
                    }
                    else
                    {
                        ((PhysicalCardRegistrationViewModel)_viewNavigation
                            .Navigate<PhysicalCardRegistrationViewModel>(obj =>
                            {
                                if (obj is PhysicalCardRegistrationViewModel viewModel)
                                {
                                    viewModel.BackButtonCanExecute = false;
                                }
                                return Task.CompletedTask;
                            }))
                            .InitLoyaltyCredentials(dto.LoyaltyToken);
                    }
                }, ex =>
                {
                    // User cancellations stay silent; LoyaltyException shows its own message,
                    // anything else a generic send error.
                    if (ex is OperationCanceledByUserException)
                    {
                        return;
                    }

                    if (ex is LoyaltyException e)
                    {
                        _viewNavigation.DisplayAlert(AppResources.Warning, e.Message, AppResources.Ok);
                        return;
                    }

                    _viewNavigation.DisplayAlert(AppResources.Warning, AppResources.DataSendError, AppResources.Ok);
                });

            // Released after the outcome is handled, so a later continue tap can upload again.
            Interlocked.Exchange(ref _concurrentBlocker, 0);
            SetIsLoading(false);
        }
    }
}
