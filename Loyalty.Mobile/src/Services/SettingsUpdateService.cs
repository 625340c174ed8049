/*
 * Keeps the app's settings model in step with the server and with persistent local settings. The
 * constructor builds a first SettingsModel from stored values. UpdateAsync either fetches settings
 * at once or waits, through connectivity and credential events, until the device is online and
 * credentials are set; SetUpSettingsAsync then downloads, stores and publishes them through
 * SettingsReceived. DeleteAccount clears the stored login values and publishes a model marked
 * unauthorized. The two waiting flags are shared by the event handlers, so a handler that finds
 * the other condition unmet subscribes only when no subscription is pending.
 */
using AutoMapper;
using Autofac;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Plugin.Settings.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services
{
    public class SettingsUpdateService : ISettingsUpdateService
    {
        private ICustomerProvider _customerProvider;
        private IRemoteDataService _remoteDataService;
        private ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;
        /// <summary>
        /// True while Current_ConnectivityChanged is subscribed and waiting; the next flag tracks
        /// the OnSet subscription the same way. Handlers check these flags before subscribing.
        /// </summary>
        private bool _isWaitingForConnection;
        private bool _isWaitingForEndpointSet;
        private ISettings _settings;
        private IUrlUpdateService _urlUpdateService;
        private RemoteProvider _remoteProvider;
        private ILifetimeScope _lifetimeScope;
        private ISecureStorage _secureStorage;

        public event EventHandler<SettingsUpdatedEventArgs> SettingsReceived;
        /// <summary>
        /// The constructor never assigns this, so it must be set before DeleteAccount or
        /// SetUpSettingsAsync runs, because both call Mapper.Map.
        /// </summary>
        public IMapper Mapper { get; set; }
        public SettingsModel Settings { get; private set; }

        /// <summary>
        /// Set to true only by the callback that DeleteAccount and SetUpSettingsAsync pass to
        /// CommonFuncExtentions.WithTryAsync.
        /// </summary>
        public bool IsUpdated { get; private set; }

        /// <summary>
        /// Taken once when the instance is created, and also handed to WithUrlCheck.
        /// </summary>
        IConnectivity _connectivity = CrossConnectivity.Current;

        public SettingsUpdateService(ICustomerProvider customerProvider, 
            IRemoteDataService remoteDataService, 
            ILoyaltyCredentialsProvider connectionProvider,
            ISettings settings, 
            ISecureStorage secureStorage,
            ILifetimeScope lifetimeScope,
            IUrlUpdateService urlUpdateService,
            RemoteProvider remoteProvider)
        {
            _customerProvider = customerProvider;
            _remoteDataService = remoteDataService;
            _loyaltyCredentialsProvider = connectionProvider;
            _settings = settings;
            _urlUpdateService = urlUpdateService;
            _remoteProvider = remoteProvider;
            _lifetimeScope = lifetimeScope;
            _secureStorage = secureStorage;

            // Subscribes only while the provider is not completed; otherwise the injected remote
            // data service is kept for the object's lifetime.
            if (!remoteProvider.IsCompleted)
            {
                remoteProvider.OnRemoteChanged += RemoteProvider_OnRemoteChanged;
                remoteProvider.OnStopRemoteObserving += RemoteProvider_OnStopRemoteObserving;
            }
            // Uses stored values with the same defaults as DeleteAccount, such as 2 attachments
            // and 100 KB. IsAuthorized comes from LoyaltyUrl: after DeleteAccount stores "", a new
            // instance reads an empty string and gets false.
            Settings = new SettingsModel
            {
                IsStoreNameAvailable = _settings.GetValueOrDefault("IsStoreNameAvailable", true,null),
                IsVisibleCoupons = _settings.GetValueOrDefault("IsVisibleCoupons", true, null),
                IsVisibleFavoriteItems = _settings.GetValueOrDefault("IsVisibleFavoriteItems", false, null),
                CodeType = _settings.GetValueOrDefault("CodeType", null, null),
                ErrorCorrectionLevel = _settings.GetValueOrDefault("ErrorCorrectionLevel", null, null),
                PricecheckerEnabled = _settings.GetValueOrDefault("PricecheckerEnabled", false, null),
                FeedbackAttachmentsCount = _settings.GetValueOrDefault("FeedbackAttachmentsCount", 2, null),
                FeedbackAttachmentKBytesCount = _settings.GetValueOrDefault("FeedbackAttachmentKBytesCount", 100 , null),
                FeedbackEnabled = _settings.GetValueOrDefault("FeedbackEnabled", false, null),
                FeedbackDescription = _settings.GetValueOrDefault("FeedbackDescription", null, null),
                SupportPhoneNumber = _settings.GetValueOrDefault("SupportPhoneNumber", null, null),
                IsAuthorized = !string.IsNullOrEmpty(_settings.GetValueOrDefault("LoyaltyUrl", null, null))
            };
            
            
        }
        /// <summary>
        /// Runs inside WithUrlCheck and WithTryAsync, like SetUpSettingsAsync. It needs no server
        /// call: it rebuilds the settings from storage, clears the login keys and publishes an
        /// unauthorized model.
        /// </summary>
        public Task DeleteAccount()
        {
            return CommonFuncExtentions.WithTryAsync(
                       () => _urlUpdateService.WithUrlCheck(async () =>
                       {
                           // Read from storage before any of the writes below, so this snapshot
                           // holds the values last saved by SetUpSettingsAsync or their defaults.
                           SettingsDTO beforAccountDeletedSettingDto = new SettingsDTO
                           {
                               IsStoreNameAvailable = _settings.GetValueOrDefault("IsStoreNameAvailable", true,null),
                               IsVisibleCoupons = _settings.GetValueOrDefault("IsVisibleCoupons", true, null),
                               IsVisibleFavoriteItems = _settings.GetValueOrDefault("IsVisibleFavoriteItems", false, null),
                               CodeType = _settings.GetValueOrDefault("CodeType", null, null),
                               ErrorCorrectionLevel = _settings.GetValueOrDefault("ErrorCorrectionLevel", null, null),
                               PricecheckerEnabled = _settings.GetValueOrDefault("PricecheckerEnabled", false, null),
                               FeedbackAttachmentsCount = _settings.GetValueOrDefault("FeedbackAttachmentsCount",2,null),
                               FeedbackAttachmentKBytesCount = _settings.GetValueOrDefault("FeedbackAttachmentKBytesCount", 100, null),
                               FeedbackEnabled = _settings.GetValueOrDefault("FeedbackEnabled", false, null),
                               FeedbackDescription = _settings.GetValueOrDefault("FeedbackDescription", null, null),
                               SupportPhoneNumber = _settings.GetValueOrDefault("SupportPhoneNumber", null, null),
                           };

                           var beforeAccountSettingsModel = Mapper.Map<SettingsDTO, SettingsModel>(beforAccountDeletedSettingDto);

                           // Clearing LoyaltyUrl is what makes the constructor report IsAuthorized
                           // false on the next start.
                           _settings.AddOrUpdateValue("is-worksheet-filled", false, null);
                           _settings.AddOrUpdateValue("LoyaltyUrl", "", null);
                           _settings.AddOrUpdateValue("is-token-applicable", false, null);
                           _settings.AddOrUpdateValue("loyalty_token_key_name", "", null);
                           // These writes store the current in-memory Settings values. Settings
                           // itself is replaced only after them, when beforeAccountSettingsModel
                           // is assigned below.
                           _settings.AddOrUpdateValue("IsStoreNameAvailable", Settings.IsStoreNameAvailable);
                           _settings.AddOrUpdateValue("IsVisibleCoupons", Settings.IsVisibleCoupons);
                           _settings.AddOrUpdateValue("IsVisibleFavoriteItems", Settings.IsVisibleFavoriteItems);
                           _settings.AddOrUpdateValue("CodeType", Settings.CodeType);
                           _settings.AddOrUpdateValue("ErrorCorrectionLevel", Settings.ErrorCorrectionLevel);
                           _settings.AddOrUpdateValue("PricecheckerEnabled", Settings.PricecheckerEnabled);
                           _settings.AddOrUpdateValue("FeedbackEnabled", Settings.FeedbackEnabled);
                           _settings.AddOrUpdateValue("FeedbackDescription", Settings.FeedbackDescription);
                           _settings.AddOrUpdateValue("SupportPhoneNumber", Settings.SupportPhoneNumber);
                           _settings.AddOrUpdateValue("FeedbackAttachmentsCount", Settings.FeedbackAttachmentsCount);
                           _settings.AddOrUpdateValue("FeedbackAttachmentKBytesCount", Settings.FeedbackAttachmentKBytesCount);
                           // Marked unauthorized whatever the stored values say, so subscribers
                           // see the logged-out state.
                           beforeAccountSettingsModel.IsAuthorized = false;
                           Settings = beforeAccountSettingsModel;

                           // Clears the stored phone value in secure storage.
                           await _secureStorage.SetAsync("phone", "");

                           // Subscribers get the same instance that Settings now holds.
                           SettingsReceived?.Invoke(this, new SettingsUpdatedEventArgs
                           {
                               Settings = beforeAccountSettingsModel
                           });

                       }, _connectivity),
                       () => IsUpdated = true,
                       null);
        }


        /// <summary>
        /// Fetches settings at once when online and credentials are set. Otherwise it subscribes to
        /// the missing condition and lets the handlers below chain until both hold. Example:
        /// offline with no credentials, a connection event subscribes OnSet, and OnSet then calls
        /// SetUpSettingsAsync.
        /// </summary>
        public async Task UpdateAsync()
        {
            // Awaiting the delay returns an unfinished task to the caller before connectivity is
            // checked; the rest runs as a continuation.
            await Task.Delay(1);
            if (_connectivity.IsConnected)
            {
                if (await _loyaltyCredentialsProvider.GetAreSetAsync())
                {
                    await SetUpSettingsAsync().ConfigureAwait(false);
                }
                else
                {
                    // Credentials are missing, so the fetch waits for OnSet.
                    _loyaltyCredentialsProvider.OnSet += LoyaltyEndpointDataProvider_OnSet;
                    _isWaitingForEndpointSet = true;
                }
            }
            else
            {
                // Offline, so credentials are not checked yet; Current_ConnectivityChanged checks
                // them after reconnecting.
                _connectivity.ConnectivityChanged += Current_ConnectivityChanged;
                _isWaitingForConnection = true;
            }
        }

        /// <summary>
        /// Unsubscribes first, so each subscription handles OnSet once. If the device is offline,
        /// it hands over to the connectivity wait unless that wait is already pending.
        /// </summary>
        private async void LoyaltyEndpointDataProvider_OnSet(object sender, EventArgs e)
        {
            _loyaltyCredentialsProvider.OnSet -= LoyaltyEndpointDataProvider_OnSet;
            _isWaitingForEndpointSet = false;

            if (!_connectivity.IsConnected)
            {
                if (!_isWaitingForConnection)
                {
                    _connectivity.ConnectivityChanged += Current_ConnectivityChanged;
                    _isWaitingForConnection = true;
                }
            }
            else
            {
                await SetUpSettingsAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Disconnect events return at once and keep the subscription. Only the first connected
        /// event unsubscribes and moves on to the credential check.
        /// </summary>
        private async void Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (!e.IsConnected)
            {
                return;
            }

            _connectivity.ConnectivityChanged -= Current_ConnectivityChanged;
            _isWaitingForConnection = false;

            // Credentials can still be missing after reconnecting; OnSet is then subscribed only
            // if no OnSet wait is already pending.
            if (!await _loyaltyCredentialsProvider.GetAreSetAsync())
            {
                if (!_isWaitingForEndpointSet)
                {
                    _loyaltyCredentialsProvider.OnSet += LoyaltyEndpointDataProvider_OnSet;
                    _isWaitingForEndpointSet = true;
                }
            }
            else
            {
                await SetUpSettingsAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Reads a fresh token on each call and downloads settings with the current
        /// _remoteDataService, which RemoteProvider_OnRemoteChanged may have replaced. It stores
        /// every field, marks the model authorized, replaces Settings and raises SettingsReceived.
        /// </summary>
        private Task SetUpSettingsAsync()
        {
            return CommonFuncExtentions.WithTryAsync(
                   () => _urlUpdateService.WithUrlCheck(async () =>
                   {
                       var token = await _loyaltyCredentialsProvider.GetTokenAsync();
                       var settingsDto = await _remoteDataService.GetSettingsAsync(
                           _loyaltyCredentialsProvider.Url,
                           token,
                           _customerProvider.ApplicationId,
                           CancellationToken.None);

                       // IsAuthorized is not taken from the DTO; it is set below after the values
                       // are stored.
                       var settingsModel = Mapper.Map<SettingsDTO, SettingsModel>(settingsDto);

                       // Storing these lets a later constructor start from the downloaded values
                       // even when offline.
                       _settings.AddOrUpdateValue("IsStoreNameAvailable", settingsModel.IsStoreNameAvailable);
                       _settings.AddOrUpdateValue("IsVisibleCoupons", settingsModel.IsVisibleCoupons);
                       _settings.AddOrUpdateValue("IsVisibleFavoriteItems", settingsModel.IsVisibleFavoriteItems);
                       _settings.AddOrUpdateValue("CodeType", settingsModel.CodeType); 
                       _settings.AddOrUpdateValue("ErrorCorrectionLevel", settingsModel.ErrorCorrectionLevel);
                       _settings.AddOrUpdateValue("PricecheckerEnabled", settingsModel.PricecheckerEnabled);
                       _settings.AddOrUpdateValue("FeedbackEnabled", settingsModel.FeedbackEnabled);
                       _settings.AddOrUpdateValue("FeedbackDescription", settingsModel.FeedbackDescription);
                       _settings.AddOrUpdateValue("SupportPhoneNumber", settingsModel.SupportPhoneNumber);
                       _settings.AddOrUpdateValue("FeedbackAttachmentsCount", settingsModel.FeedbackAttachmentsCount);
                       _settings.AddOrUpdateValue("FeedbackAttachmentKBytesCount", settingsModel.FeedbackAttachmentKBytesCount);

                       // A successful download counts as authorized, matching the non-empty
                       // LoyaltyUrl check in the constructor.
                       settingsModel.IsAuthorized = true;
                       Settings = settingsModel;

                       SettingsReceived?.Invoke(this, new SettingsUpdatedEventArgs
                       {
                           Settings = settingsModel
                       });
                   }, _connectivity), 
                   () => IsUpdated = true,
                   null);
        }

        /// <summary>
        /// Later SetUpSettingsAsync calls use this remote; a request already in progress keeps the
        /// service it started with.
        /// </summary>
        private void RemoteProvider_OnRemoteChanged(object sender, RemoteChangedEventArgs e)
        {
            _remoteDataService = e.Remote;
        }

        private void RemoteProvider_OnStopRemoteObserving(object sender, EventArgs e)
        {
            // Unsubscribes only when the sender is a RemoteProvider; events from any other sender
            // are ignored.
            if (!(sender is RemoteProvider provider))
            {
                return;
            }
            provider.OnRemoteChanged -= RemoteProvider_OnRemoteChanged;
            provider.OnStopRemoteObserving -= RemoteProvider_OnStopRemoteObserving;
        }
    }
}
