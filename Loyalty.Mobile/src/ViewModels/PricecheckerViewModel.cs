/*
 * Drives a barcode price check for a chosen store. Picking a store in StorePickerViewModel enables
 * either the camera-permission command or the scan command. The scan command confirms camera
 * access through a TaskCompletionSource handed in by the view. CheckPriceCommand sends the scanned
 * code with the store's Uid to the remote service and maps the reply into
 * PricecheckerResultViewModel. When the device is offline, a splash is shown, a
 * ConnectivityChanged handler is attached once, and the lookup is kept as a deferred delegate that
 * runs on reconnection. An Interlocked flag lets only one lookup run at a time, and the loading
 * flag follows it.
 */
using AutoMapper;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.Stores;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;
using Xamarin.Forms;
using ZXing;

namespace Loyalty.Mobile.ViewModels
{
    public class PricecheckerViewModel : BindableBaseViewModel
    {
        private IRemoteDataService _remoteDataService;
        private IMapper _mapper;
        private IndicatorUpdateService _indicatorUpdateService;
        /// <summary>
        /// Cached currency sign passed into result mapping; it is filled on the first lookup that
        /// finds it null or empty.
        /// </summary>
        private string _currencySign;
        protected ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;
        protected IDeviceService _deviceService = DependencyService.Get<IDeviceService>();
        /// <summary>
        /// Read from the CrossConnectivity singleton, so IsConnected reflects the device state at
        /// the moment of each check.
        /// </summary>
        private IConnectivity _connectivity = CrossConnectivity.Current;
        /// <summary>
        /// Keeps ConnectivityChanged from being subscribed twice when both InitiallyUpdateAsync and
        /// CheckPriceCommand find the device offline; the handler clears it when it unsubscribes.
        /// </summary>
        private bool _isConnetionChangedSubscribed;
        /// <summary>
        /// Holds the lookup to run after reconnection; each offline scan replaces it, so only the
        /// latest scanned code is checked when the connection returns.
        /// </summary>
        private Func<Task> _onConnectedDelayFunc;
        /// <summary>
        /// 0 while no lookup runs and 1 while InternalCheckPriceAsync holds it; it is read and
        /// written only through Interlocked.
        /// </summary>
        private int _concurrentBlocker;
        private IEssentials _essentials;
        private bool _getCameraPermissionCommandCanExecute;
        private bool _scanCodeCommandCanExecute;
        /// <summary>
        /// Its token is given to the store picker's initial update and cancelled once the picker is
        /// shown; a cancelled source cannot be reset, so any later InitiallyUpdateAsync passes an
        /// already cancelled token.
        /// </summary>
        private CancellationTokenSource _automaticGeoLocationTokenSource = new CancellationTokenSource();
        private StoreInfoViewModel _storeInfoViewModel;
        private string _getPermissionButtonCaption;
        private PricecheckerResultViewModel _pricecheckerResultViewModel;
        private bool _isPriceCheckSucceededResultVisible;
        private bool _isLoading;
        private bool _isLoadingBackgroundVisible;
        private bool _isSplashVisible;
        private string _splashHeader;
        private string _splashDescription;
        private bool _isPriceCheckFailedResultVisible;
        private bool _isStorePickerVisible;
        private bool _isCameraPermissionReceived;

        public ICustomerProvider CustomerProvider { get; }
        public string Title { get; }
        public string Description { get; }
        public string CameraPermissionDescription { get; }
        public ICommand GetCameraPermissionCommand { get; }
        /// <summary>
        /// The setter calls ChangeCanExecute so that bound buttons re-query the predicate given to
        /// the Command; without it the button's enabled state would not follow this property.
        /// </summary>
        public bool GetCameraPermissionCommandCanExecute
        {
            get => _getCameraPermissionCommandCanExecute;
            set
            {
                SetProperty(ref _getCameraPermissionCommandCanExecute, value);
                (GetCameraPermissionCommand as Command)?.ChangeCanExecute();
            }
        }
        public string ScanCodeButtonCaption { get; }
        public ICommand ScanCodeCommand { get; }
        /// <summary>
        /// Same pattern as GetCameraPermissionCommandCanExecute, for the scan button.
        /// </summary>
        public bool ScanCodeCommandCanExecute
        {
            get => _scanCodeCommandCanExecute;
            set
            {
                SetProperty(ref _scanCodeCommandCanExecute, value);
                (ScanCodeCommand as Command)?.ChangeCanExecute();
            }
        }
        public PricecheckerViewModel AssociatedViewModel { get; }
        public StorePickerViewModel StorePickerViewModel { get; }
        public StoreInfoViewModel StoreInfoViewModel
        {
            get => _storeInfoViewModel;
            set => SetProperty(ref _storeInfoViewModel, value);
        }
        public string SelectedStoreCaption { get; }
        public string ChooseTheStoreCaption { get; }
        public string GetPermissionButtonCaption
        {
            get => _getPermissionButtonCaption;
            set => SetProperty(ref _getPermissionButtonCaption, value);
        }
        public PricecheckerResultViewModel PricecheckerResultViewModel
        {
            get => _pricecheckerResultViewModel;
            set => SetProperty(ref _pricecheckerResultViewModel, value);
        }
        public bool IsPriceCheckSucceededResultVisible
        {
            get => _isPriceCheckSucceededResultVisible;
            set => SetProperty(ref _isPriceCheckSucceededResultVisible, value);
        }
        public ICommand CheckPriceCommand { get; }
        public string ScanDescription { get; }
        public virtual bool IsLoading
        {
            get => _isLoading;
            private set => SetProperty(ref _isLoading, value);
        }
        public virtual bool IsLoadingBackgroundVisible
        {
            get => _isLoadingBackgroundVisible;
            protected set => SetProperty(ref _isLoadingBackgroundVisible, value);
        }
        public virtual bool IsSplashVisible
        {
            get => _isSplashVisible;
            set => SetProperty(ref _isSplashVisible, value);
        }
        public virtual string SplashHeader
        {
            get => _splashHeader;
            set => SetProperty(ref _splashHeader, value);
        }
        public virtual string SplashDescription
        {
            get => _splashDescription; 
            set => SetProperty(ref _splashDescription, value);
        }
        public virtual bool IsPriceCheckFailedResultVisible
        {
            get => _isPriceCheckFailedResultVisible;
            set => SetProperty(ref _isPriceCheckFailedResultVisible, value);
        }
        public virtual bool IsStorePickerVisible
        {
            get => _isStorePickerVisible; 
            set
            {
                SetProperty(ref _isStorePickerVisible, value);
                if (!value)
                {
                    return;
                }
                // Showing the picker stops the automatic location-based store lookup; hiding it
                // leaves the token untouched.
                _automaticGeoLocationTokenSource.Cancel();
            }
        }
        public virtual bool IsCameraPermissionReceived
        {
            get => _isCameraPermissionReceived;
            set => SetProperty(ref _isCameraPermissionReceived, value);
        }
        public virtual string StoreCaption { get; private set; }
        public virtual string PricecheckerFailedHeader { get; }
        public virtual string PricecheckerFailedDescription { get; }
        public string RepeatScanCommandButtonCaption { get; }

        public PricecheckerViewModel(ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            IMapper mapper,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            IEssentials essentials,
            IndicatorUpdateService indicatorUpdateService,
            StorePickerViewModel storePickerViewModel) : base()
        {
            _remoteDataService = remoteDataService;
            _mapper = mapper;
            _indicatorUpdateService = indicatorUpdateService;
            _loyaltyCredentialsProvider = loyaltyCredentialsProvider;
            _essentials = essentials;
            Title = AppResources.PricecheckerTitle;
            Description = AppResources.PricecheckerDescription;
            CustomerProvider = customerProvider;

            CameraPermissionDescription = AppResources.CameraPermissionDescription;
            ScanCodeButtonCaption = AppResources.ScanCode;
            GetPermissionButtonCaption = AppResources.GetPermission;
            SelectedStoreCaption = AppResources.SelectedStoreCaption;
            ScanDescription = AppResources.ScanDescription;
            StoreCaption = AppResources.StoreCaption;
            PricecheckerFailedHeader = AppResources.ScannedBarInfoNotFoundHeader;
            PricecheckerFailedDescription = AppResources.ScannedBarInfoNotFoundDescription;
            RepeatScanCommandButtonCaption = AppResources.OneMoreScan;

            AssociatedViewModel = this;
            // Placeholder with the prompt caption and no Id; scanning stays disabled until a real
            // store is selected, because ScanCodeCommandCanExecute is set from Id.HasValue.
            StoreInfoViewModel = new StoreInfoViewModel { Address = AppResources.PointTheStoreCaption };
            ChooseTheStoreCaption = AppResources.ChooseTheStoreCaption;

            // When access is granted, this marks permission as received, enables scanning only if
            // a store with an Id is chosen, and disables itself. Android always asks again. iOS
            // asks only while the status is Unknown and otherwise opens the settings screen, where
            // access must be granted by hand.
            GetCameraPermissionCommand = new Command(async x => 
            { 
                var status = await _essentials.CheckStatusAsync<Camera>();
                if (status.Equals(PermissionStatus.Granted))
                {
                    IsCameraPermissionReceived = true;
                    ScanCodeCommandCanExecute = StoreInfoViewModel.Id.HasValue;
                    GetCameraPermissionCommandCanExecute = false;
                }
                else if (Device.RuntimePlatform.Equals("Android") || 
                    (Device.RuntimePlatform.Equals("iOS") && status.Equals(PermissionStatus.Unknown)))
                {
                    // A refused request leaves every flag unchanged, so the command stays enabled
                    // for another try.
                    status = await _essentials.RequestAsync<Camera>();
                    if (status.Equals(PermissionStatus.Granted))
                    {
                        IsCameraPermissionReceived = true;
                        ScanCodeCommandCanExecute = StoreInfoViewModel.Id.HasValue;
                        GetCameraPermissionCommandCanExecute = false;
                    }
                }
                else if (Device.RuntimePlatform.Equals("iOS"))
                {
                    _deviceService.ShowSettings();
                }
            }, 
                x => GetCameraPermissionCommandCanExecute);

            // The view passes a TaskCompletionSource<bool> as the parameter and learns from it
            // whether camera access is available.
            ScanCodeCommand = new Command(async x => { await ScanCodeCommandHandlerAsync(x).ConfigureAwait(false); },
                x => ScanCodeCommandCanExecute);

            StorePickerViewModel = storePickerViewModel;
            StorePickerViewModel.HasUidKey = true;
            // Store selection is the step that enables the permission or scan command.
            StorePickerViewModel.OnSelected += StorePickerViewModel_OnSelected;

            // It has no CanExecute predicate, so the command is always enabled; overlapping
            // lookups are filtered inside by _concurrentBlocker.
            CheckPriceCommand = new Command(async x => { await CheckPriceCommandHandlerAsync(x).ConfigureAwait(false); });

            IsPriceCheckFailedResultVisible = false;
        }
        /// <summary>
        /// Clears the previous result, then settles the caller's TaskCompletionSource with whether
        /// camera access is granted. On iOS, Denied or Restricted opens settings and gives false;
        /// any other non-granted status triggers a request; Granted gives true. A parameter that is
        /// not a TaskCompletionSource&lt;bool&gt; ends the method after only the result is cleared.
        /// </summary>
        private async Task ScanCodeCommandHandlerAsync(object parameter)
        {
            PricecheckerResultViewModel = null;
            TaskCompletionSource<bool> completion;
            if ((completion = parameter as TaskCompletionSource<bool>) == null)
            {
                return;
            }

            var status = await _essentials.CheckStatusAsync<Camera>();
            if ((status.Equals(PermissionStatus.Denied) || status.Equals(PermissionStatus.Restricted)) 
                && Device.RuntimePlatform.Equals("iOS"))
            {
                _deviceService.ShowSettings();
                completion.TrySetResult(false);
            }
            else if (!status.Equals(PermissionStatus.Granted))
            {
                status = await _essentials.RequestAsync<Camera>();
                // If the request is refused, the caller gets false.
                if (status.Equals(PermissionStatus.Granted))
                {
                    // The success area is made visible before any code is checked, while
                    // PricecheckerResultViewModel is still null.
                    IsPriceCheckSucceededResultVisible = true;
                    completion.TrySetResult(true);
                }
                else
                {
                    completion.TrySetResult(false);
                }
            }
            else
            {
                IsPriceCheckSucceededResultVisible = true;
                completion.TrySetResult(true);
            }
        }
        /// <summary>
        /// An async void event handler, so the picker cannot await it. Every selection, a repeated
        /// one included, enables one of the two commands, and neither is disabled here.
        /// </summary>
        private async void StorePickerViewModel_OnSelected(object sender, StoreSelectedArgs e)
        {
            StoreInfoViewModel = e.Selected;
            var status = await _essentials.CheckStatusAsync<Camera>();
            if (!status.Equals(PermissionStatus.Granted))
            {
                GetCameraPermissionCommandCanExecute = true;
            }
            else
            {
                ScanCodeCommandCanExecute = true;
            }   
        }
        private async Task CheckPriceCommandHandlerAsync(object parameter)
        {
            // Only a ZXing Result is handled; any other parameter is ignored.
            if (!(parameter is Result scannerResult))
            {
                return;
            }
            if (!_connectivity.IsConnected)
            {
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }
                // The closure captures this call's scannerResult; a later offline scan overwrites
                // the delegate.
                _onConnectedDelayFunc = async () =>
                {
                    await InternalCheckPriceAsync();
                };
                SetSplash(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription);
            }
            else
            {
                await InternalCheckPriceAsync().ConfigureAwait(false);
            }

            async Task InternalCheckPriceAsync()
            {
                // Exchange returns the previous value. 0 means this call took the flag; 1 means
                // another lookup is running, and this scan returns without doing anything.
                if (Interlocked.Exchange(ref _concurrentBlocker, 1) == 0)
                {
                    SetIsLoading(true);
                    try
                    {
                        // The token is fetched on every lookup rather than cached here.
                        var token = await _loyaltyCredentialsProvider.GetTokenAsync();

                        if (string.IsNullOrEmpty(_currencySign))
                        {
                            var indicator = await _indicatorUpdateService.UpdateLocallyAsync(false);
                            _currencySign = indicator.CurrencySign;
                        }
                        // StoreInfoViewModel.Uid is read when the request is made, not when the
                        // code was scanned. On success the dto is mapped with the currency sign
                        // and scanned text placed in AutoMapper's Items, where mapping code can
                        // read them. The error delegate only shows the failed-result area and
                        // leaves PricecheckerResultViewModel as it was.
                        await CommonFuncExtentions.WithTryAsync(
                            () => _remoteDataService.CheckPriceAsync(_loyaltyCredentialsProvider.Url, token, 
                                CustomerProvider.ApplicationId, StoreInfoViewModel.Uid, scannerResult.Text),
                            dto => 
                            { 
                                PricecheckerResultViewModel = _mapper.Map<PricecheckerResultViewModel>(dto,
                                    opt => 
                                    { 
                                        opt.Items.Add("currency", _currencySign);
                                        opt.Items.Add("code", scannerResult.Text);
                                    });
                            },
                            ex => IsPriceCheckFailedResultVisible = true
                        );
                            

                    }
                    finally
                    {
                        // The blocker is reset once the lookup ends, whether it succeeded or threw.
                        Interlocked.Exchange(ref _concurrentBlocker, 0);
                        SetIsLoading(false);
                    }
                }
            }
        }
        /// <summary>
        /// Ignores events that report a lost connection. On the first connected event it detaches
        /// itself, so each outage needs a new subscription from InitiallyUpdateAsync or
        /// CheckPriceCommand. It then hides the splash and runs the deferred lookup if one exists.
        /// </summary>
        protected async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (!e.IsConnected)
            {
                return;
            }

            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _isConnetionChangedSubscribed = false;

            // The loading flag is set before the pending lookup runs and cleared afterwards
            // unless another lookup is still running.
            SetIsLoading(true);

            IsSplashVisible = false;

            if (_onConnectedDelayFunc != null)
            {
                await _onConnectedDelayFunc().ConfigureAwait(false);
            }

            // CompareExchange with equal values is an atomic read. If another lookup holds the
            // flag, that lookup's finally block clears the loading state instead.
            if (Interlocked.CompareExchange(ref _concurrentBlocker, 0, 0) == 0)
            {
                SetIsLoading(false);
            }
        }
        /// <summary>
        /// Derived classes can override this to change how loading is shown; because IsLoading's
        /// own setter is private, this is their only way to change it.
        /// </summary>
        protected virtual void SetIsLoading(bool loading) => IsLoading = loading;
        /// <summary>
        /// Within this class, only the connectivity handler hides the splash again.
        /// </summary>
        protected virtual void SetSplash(string header, string description)
        {
            SplashHeader = header;
            SplashDescription = description;
            IsSplashVisible = true;
        }
        /// <summary>
        /// Offline, it subscribes, shows the splash and returns before the permission check and
        /// store loading; the reconnect handler does not call this method again and only runs a
        /// deferred lookup. Online, it enables the permission command or records the granted
        /// permission, then loads stores with the geolocation token.
        /// </summary>
        public virtual async Task InitiallyUpdateAsync()
        {
            if (!_connectivity.IsConnected)
            {
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }
                SetSplash(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription);

                return;
            }

            var cameraPermisionStatus = await _essentials.CheckStatusAsync<Camera>();
            if (!cameraPermisionStatus.Equals(PermissionStatus.Granted))
            {
                GetCameraPermissionCommandCanExecute = true;
            }
            else
            {
                IsCameraPermissionReceived = true;
            }

            await StorePickerViewModel.InitiallyUpdateAsync(_automaticGeoLocationTokenSource.Token).ConfigureAwait(false);
        }
    }
}
