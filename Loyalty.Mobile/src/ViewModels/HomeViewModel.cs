/*
 * Drives the loyalty home screen: it listens for card, indicator, advertisement, notification and
 * settings events from the update services and republishes the results as bindable properties and
 * commands. CommandHandlerAsync is the central refresh. Each call shares the _concurrentBlocker
 * flag, so only one refresh runs at a time. When the app is offline, has no credentials or gets no
 * DownloadTypes, it falls back to cached data. Otherwise it downloads cards, indicators,
 * notifications and advertisements in parallel. InitiallyUpdateAsync starts the first refresh
 * once, and pull-to-refresh and reconnection start later ones.
 */
namespace Loyalty.Mobile.ViewModels
{
	using global::Loyalty.Mobile.Enums;
	using Loyalty.Mobile.Providers;
	using Loyalty.Mobile.Resources;
	using Loyalty.Mobile.Services;
	using Loyalty.Mobile.Services.Abstract;
	using Loyalty.Mobile.ViewModels.Abstract;
	using Loyalty.Mobile.ViewModels.Args;
	using Loyalty.Mobile.ViewModels.Builders;
	using Loyalty.Mobile.ViewModels.Extensions;
	using Loyalty.Mobile.ViewModels.Tags;
	using Loyalty.Mobile.Views.Infrastructure;
	using Plugin.Connectivity.Abstractions;
	using Plugin.Settings.Abstractions;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Input;
	using Xamarin.Forms;

	public class HomeViewModel : ExecutableViewModel
	{
		#region Private Fields
		private IViewNavigation _viewNavigation;
		private readonly CardUpdateService _cardUpdateService;
		private readonly IndicatorUpdateService _indicatorUpdateService;
		private readonly AdvertisementDataUpdateService _advertisingDataUpdateService;
		private IndicatorViewModel _indicatorViewModel;
		private string _receivedAdvertisementHtml;
		private readonly ILatestVersionService _latestVersionService;
		private readonly INotificationUpdateService _notificationUpdateService;
		private readonly OneTimeCodeUpdateService _oneTimeCodeUpdateService;
		private string _currentMainCardNumber;
		private readonly FcmService _fcmService;
		protected ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;
		/// <summary>
		/// 0 means no refresh is running. 1 means a refresh is running, or that offline mode is
		/// waiting for the connection to return. It is only swapped through Interlocked.Exchange.
		/// </summary>
		protected int _concurrentBlocker;
		/// <summary>
		/// Becomes true after the first FinishAsync and is never cleared, so cached cards and
		/// indicators are loaded into the view at most once.
		/// </summary>
		private bool _isLocallyUpdated;
		private bool _isRefreshing;
		private bool _isAdvertisementSourceEmpty;
		private WebViewSource _advertisementSource;
		private double _splashCardHeight;
		private bool _isInitDataLoading;
		private int _newNotificationCount;
		private bool _isConnected;
		private string _offlineModeDescription;
		private readonly ISettings _settings;
		private bool _isPricecheckerEnabled;
		/// <summary>
		/// Guards InitiallyUpdateAsync so that repeated page appearances do not start the startup
		/// work again.
		/// </summary>
		private bool _isInitiallyUpdated;
		private readonly ISettingsUpdateService _settingsUpdateService;
		private bool _isAuthorized;
		private bool _isIndicatorVisible;
		#endregion

		#region Events
		public event EventHandler OnMainCardDisplayRequest;
		public event EventHandler OnNavigation;
		#endregion

		#region Props
		public IndicatorViewModel IndicatorViewModel
		{
			get => _indicatorViewModel;
			private set => SetProperty(ref _indicatorViewModel, value);
		}

		public virtual bool IsRefreshing
		{
			get => _isRefreshing;
			private set => SetProperty(ref _isRefreshing, value);
		}

		public ICommand ShowOneTimeCodeCommand { get; }
		public ICommand ShowNotificationsCommand { get; }
		public ICommand ShowBuysHistoryCommand { get; }
		public ICommand ShowPricecheckerCommand { get; }
		public ICommand OffsetHeightChangedCommand { get; }

		public ICustomerProvider CustomerProvider { get; set; }

		public string BuysHistory { get; set; }

		public virtual bool IsAdvertisementSourceEmpty
		{
			get => _isAdvertisementSourceEmpty;
			private set => SetProperty(ref _isAdvertisementSourceEmpty, value);
		}

		public virtual WebViewSource AdvertisementSource
		{
			get => _advertisementSource;
			private set => SetProperty(ref _advertisementSource, value);
		}

		public virtual double SplashCardHeight
		{
			get => _splashCardHeight;
			private set => SetProperty(ref _splashCardHeight, value);
		}

		public virtual bool IsInitDataLoading
		{
			get => _isInitDataLoading;
			private set => SetProperty(ref _isInitDataLoading, value);
		}

		public ICommand CloseApplicationCommand { get; }

		public virtual int NewNotificationCount
		{
			get => _newNotificationCount;
			private set => SetProperty(ref _newNotificationCount, value);
		}

		public double CardBackgroundImageOpacity { get; }

		public IIndicatorDescriptionContext IndicatorDescriptionContext { get; }

		public ICommand PullToRefreshCommand { get; }

		public Color SplashBackgroundColor { get; }

		public string ShowBarcodeForCard { get; }

		public bool IsConnected
		{
			get => _isConnected;
			set => SetProperty(ref _isConnected, value);
		}

		public string OfflineModeDescription
		{
			get => _offlineModeDescription;
			set => SetProperty(ref _offlineModeDescription, value);
		}

		public string Title { get; }

		public bool IsPricecheckerEnabled
		{
			get => _isPricecheckerEnabled;
			set
			{
				// ShowPricecheckerCommand's canExecute reads IsPricecheckerEnabled, so the command
				// must be told to re-evaluate after each change or its button keeps the old state.
				SetProperty(ref _isPricecheckerEnabled, value);
				(ShowPricecheckerCommand as Command).ChangeCanExecute();
			}
		}

		public bool IsAuthorized
		{
			get => _isAuthorized;
			set => SetProperty(ref _isAuthorized, value);
		}

		public bool IsIndicatorVisible
		{
			get => _isIndicatorVisible;
			set => SetProperty(ref _isIndicatorVisible, value);
		}
		#endregion

		#region Ctros
		public HomeViewModel(
			IViewNavigation viewNavigation,
			ICustomerProvider customerProvider,
			IApplicationService applicationService,
			ILatestVersionService latestVersionService,
			ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
			ISettings settings,
			ISettingsUpdateService settingsUpdateService,
			INotificationUpdateService notificationUpdateService,
			FcmService fcmService,
			CardUpdateService cardUpdateService,
			IndicatorUpdateService indicatorUpdateService,
			AdvertisementDataUpdateService advertisingDataUpdateService,
			IndicatorViewModel indicatorViewModel,
			OneTimeCodeUpdateService oneTimeCodeUpdateService)
		{
			_viewNavigation = viewNavigation;
			_oneTimeCodeUpdateService = oneTimeCodeUpdateService;

			_cardUpdateService = cardUpdateService;
			_cardUpdateService.CardsUpdated += CardUpdateService_CardsUpdated;

			_indicatorUpdateService = indicatorUpdateService;
			_indicatorUpdateService.IndicatorsUpdated += IndicatorUpdateService_IndicatorsUpdated;

			_advertisingDataUpdateService = advertisingDataUpdateService;
			_advertisingDataUpdateService.Updated += AdvertisingDataUpdateService_Updated;

			_latestVersionService = latestVersionService;
			_loyaltyCredentialsProvider = loyaltyCredentialsProvider;
			_settings = settings;

			_fcmService = fcmService;

			_settingsUpdateService = settingsUpdateService;
			_settingsUpdateService.SettingsReceived += SettingsService_SettingsReceived;

			_notificationUpdateService = notificationUpdateService;
			_notificationUpdateService.RemotelyUpdated += NotificationUpdateService_RemotelyUpdated;
			_notificationUpdateService.NotificationsReadStatusUpdated += NotificationUpdateService_NotificationsReadStatusUpdated;

			// Seeds authorization from the cached settings. SettingsService_SettingsReceived later
			// overwrites it with server values.
			IsAuthorized = _settingsUpdateService.Settings.IsAuthorized;
			CustomerProvider = customerProvider;

			Title = CustomerProvider.MainPageTitle ?? AppResources.LoyaltyClub;
			ShowBarcodeForCard = CustomerProvider.ShowBarcodeForCard ?? AppResources.ShowBarcodeForCard;

			SplashBackgroundColor = CustomerProvider.IsDetailPageSplashBackgroundColorApplyable ? CustomerProvider.ToolbarColor : Color.Transparent;

			BuysHistory = AppResources.Buys;

			// Falls back to half opacity when the customer provider gives no value.
			CardBackgroundImageOpacity = CustomerProvider.DetailPageSplashOpacity ?? 0.5;

			IndicatorViewModel = indicatorViewModel;
			// Uses the customer's own description-context creator when one is supplied, and
			// otherwise the standard creator, wrapping the same indicator view model either way.
			IndicatorDescriptionContext = customerProvider.IndicatorDescriptionContextCreator != null ? customerProvider.IndicatorDescriptionContextCreator.Get(indicatorViewModel, customerProvider) : new Loyalty.Mobile.ViewModels.IndicatorViewModels.StandardIndicatorDescriptionContextCreator().Get(indicatorViewModel, customerProvider);
			IndicatorDescriptionContext.OnVisibilityChanged += IndicatorDescriptionContext_OnVisibilityChanged;

			ShowOneTimeCodeCommand = new Command((x) => OnMainCardDisplayRequest?.Invoke(this, EventArgs.Empty));
			// Each navigation command raises OnNavigation first. It then initializes the target
			// view model only if NavigateAsync returned an instance of the expected type.
			ShowNotificationsCommand = new Command(
				async (x) =>
				{
					OnNavigation?.Invoke(this, EventArgs.Empty);
					var model = await _viewNavigation.NavigateAsync<NotificationsViewModel>() as NotificationsViewModel;
					if (model != null)
					{
						await model.InitiallyUpdateAsync().ConfigureAwait(false);
					}
				});
			ShowBuysHistoryCommand = new Command(
				async () =>
				{
					OnNavigation?.Invoke(this, EventArgs.Empty);
					var model = await _viewNavigation.NavigateAsync<BuysHistoryViewModel>() as BuysHistoryViewModel;
					if (model != null)
					{
						await model.InitializeAsync().ConfigureAwait(false);
					}
				});
			ShowPricecheckerCommand = new Command(
				async (x) =>
				{
					OnNavigation?.Invoke(this, EventArgs.Empty);
					var model = await _viewNavigation.NavigateAsync<PricecheckerViewModel>() as PricecheckerViewModel;
					if (model != null)
					{
						await model.InitiallyUpdateAsync().ConfigureAwait(false);
					}
				},
				(x) => IsPricecheckerEnabled);
			// The view reports the splash card height here, and the advertisement HTML is sized
			// from it.
			OffsetHeightChangedCommand = new Command(OffsetSizeChanged);

			CloseApplicationCommand = new Command((parameter) => applicationService.ExitApplication());
			PullToRefreshCommand = new Command(async (parameter) => await PullToRefreshCommandHandler(parameter).ConfigureAwait(false));

			// Starts empty until advertisement content and a card height have both arrived.
			IsAdvertisementSourceEmpty = true;
		}
		#endregion

		#region Infrastructure
		private void OffsetSizeChanged(object parameter)
		{
			// Ignores any parameter that is not a double.
			if (!(parameter is double size))
			{
				return;
			}

			// Stores the height for ModifyAdvertisementSource. It writes the backing field
			// directly, so no property change is raised for SplashCardHeight here.
			_splashCardHeight = size;

			ModifyAdvertisementSource();
		}

		protected virtual async void CardUpdateService_CardsUpdated(object sender, EventArgs e)
		{
			if (!(e is CardsUpdatedEventArgs args) || args.Cards == null)
			{
				return;
			}

			List<CardViewModel> source = args.Cards as List<CardViewModel> ?? args.Cards.ToList();
			// One-time code caching is a per-customer option, and without it the card list is not
			// inspected.
			if (!CustomerProvider.ShouldCacheOneTimeCode)
			{
				return;
			}

			string mainCardNumber = source.FirstOrDefault(x => x.IsMainCard)?.Number;

			// Requests a code only when the main card changes. For example, a first update with
			// main card A requests A, a repeat with A returns here, and a later main card B
			// requests B.
			if (string.IsNullOrEmpty(mainCardNumber) || (!string.IsNullOrEmpty(_currentMainCardNumber) && _currentMainCardNumber.Equals(mainCardNumber)))
			{
				return;
			}

			_currentMainCardNumber = mainCardNumber;

			// Errors from the remote request pass through WithTryAsync instead of escaping this
			// async void handler.
			await CommonFuncExtentions.WithTryAsync(() => _oneTimeCodeUpdateService.GetCodeRemotelyAsync(_currentMainCardNumber)).ConfigureAwait(false);
		}

		private void IndicatorUpdateService_IndicatorsUpdated(object sender, EventArgs e)
		{
			if (!(e is IndicatorUpdatedEventArgs args) || args.Indicator == null)
			{
				return;
			}

			IndicatorViewModel.Update(args.Indicator);
			// The description context is refreshed after the view model so that it reads the new
			// values.
			IndicatorDescriptionContext.Update(IndicatorViewModel);
		}

		private void AdvertisingDataUpdateService_Updated(object sender, EventArgs e)
		{
			if (!(e is AdvertisementContentUpdatedEventArgs args))
			{
				return;
			}

			// A null or empty content is still stored, which ModifyAdvertisementSource then
			// reports as an empty source.
			_receivedAdvertisementHtml = args.Content;

			ModifyAdvertisementSource();
		}

		protected override async Task CommandHandlerAsync(object parameter)
		{
			// If another refresh holds the flag, this call only stops the pull-to-refresh spinner
			// and returns.
			if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
			{
				IsRefreshing = false;
				return;
			}

			var isCredentialsSet = await _loyaltyCredentialsProvider.GetAreSetAsync();
			IsConnected = _connectivity.IsConnected;
			// Offline, without credentials, or with a parameter that is not a DownloadTypes, the
			// method shows cached data instead of downloading.
			if (!IsConnected || isCredentialsSet == false || !(parameter is DownloadTypes types))
			{
				if (!_isLocallyUpdated)
				{
					await _cardUpdateService.UpdateLocallyAsync(true);
					await _indicatorUpdateService.UpdateLocallyAsync(true);
				}

				// FinishAsync clears the loading and refreshing indicators even though nothing was
				// downloaded.
				await FinishAsync();

				if (!IsConnected)
				{
					// This timestamp is saved only after a successful indicator download. If it is
					// still default(DateTime), no data has ever been fetched and the
					// lost-connection description is shown; otherwise the description is cleared.
					var savedTime = _settings.GetValueOrDefault("data_relevance_key_name", default(DateTime));
					if (savedTime.Kind.Equals(DateTimeKind.Utc))
					{
						savedTime = TimeZoneInfo.ConvertTimeFromUtc(savedTime, TimeZoneInfo.Local);
					}

					var dateIsInitial = savedTime == default;

					OfflineModeDescription = dateIsInitial ? AppResources.InternetConnectionLostDescription : null;
					// The blocker stays at 1 while offline, so further refreshes are refused until
					// Connectivity_ConnectivityChanged resets it.
					_connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
				}
				else
				{
					// Online but without credentials, the flag is released at once so a later
					// refresh can run.
					Interlocked.Exchange(ref _concurrentBlocker, 0);
				}

				return;
			}

			Task notificationsUpdateTask() => _notificationUpdateService.UpdateRemotelyAsync();

			bool isIndicatorUpdatedSucceeded = false;

			// Failures of cards, indicators and notifications are wrapped by WithTryAsync. The
			// advertisement task is awaited unwrapped.
			Task cardsUpdateTask = CommonFuncExtentions.WithTryAsync(() => _cardUpdateService.UpdateAsync(types));
			// The flag is set by the callbacks given to WithTryAsync and decides below whether the
			// data-relevance timestamp is saved.
			Task indicatorUpdateTask = CommonFuncExtentions.WithTryAsync(
				() => _indicatorUpdateService.UpdateAsync(types),
				() => isIndicatorUpdatedSucceeded = true,
				(ex) => isIndicatorUpdatedSucceeded = false);

			await Task.WhenAll(
				cardsUpdateTask,
				indicatorUpdateTask,
				CommonFuncExtentions.WithTryAsync(notificationsUpdateTask),
				_advertisingDataUpdateService.UpdateRemotelyAsync());

			// Recounts unread notifications after the remote notification update has finished.
			await UpdateNewNotificationsCountAsync().ConfigureAwait(false);

			if (isIndicatorUpdatedSucceeded)
			{
				_settings.AddOrUpdateValue("data_relevance_key_name", DateTime.Now);
			}

			await FinishAsync();
			// The flag is released only after the indicators are cleared, so a pull-to-refresh
			// arriving during FinishAsync is still refused.
			Interlocked.Exchange(ref _concurrentBlocker, 0);
		}

		private async Task FinishAsync()
		{
			// Keeps the loading indicators up for at least 100 ms before clearing them.
			await Task.Delay(100);

			IsInitDataLoading = false;
			IsRefreshing = false;
			_isLocallyUpdated = true;
		}

		private void ModifyAdvertisementSource()
		{
			// Zero means the view has not reported a height yet, and the advertisement cannot be
			// sized without it.
			if (_splashCardHeight == 0)
			{
				return;
			}

			IsAdvertisementSourceEmpty = string.IsNullOrEmpty(_receivedAdvertisementHtml);
			// The height is rounded before it goes into the HTML, so 212.6 becomes 213.
			AdvertisementSource = new HtmlWebViewSource
			{
				Html = ChangeTags.HtmlWebViewSourceModifyAdvertisement(Math.Round(_splashCardHeight), _receivedAdvertisementHtml)
			};
		}

		private async Task CheckForMarketUpdatesAsync()
		{
			if (!_connectivity.IsConnected)
			{
				return;
			}

			// Returns when the installed version is current for the customer's country allocation.
			// Otherwise it waits one second and opens the update screen.
			if (await _latestVersionService.IsRunLatestVersionAsync(CustomerProvider.ApplicationCountryAllocation))
			{
				return;
			}

			await Task.Delay(TimeSpan.FromSeconds(1));
			await _viewNavigation.NavigateAsync<ApplicationUpdateViewModel>();
		}

		protected async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
		{
			// Only a reconnection matters here, and losing the connection is ignored.
			if (!e.IsConnected)
			{
				return;
			}

			IsConnected = true;
			await Task.Delay(100);

			// Unsubscribes so that one reconnection starts exactly one refresh.
			_connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

			// Releases the flag that offline mode left at 1, so that the following
			// CommandHandlerAsync can proceed.
			Interlocked.Exchange(ref _concurrentBlocker, 0);

			IsInitDataLoading = true;
			await CommandHandlerAsync(DownloadTypes.Remotely);
		}

		private Task PullToRefreshCommandHandler(object b)
		{
			// IsRefreshing is set before the handler runs because a blocked call resets it to
			// false.
			IsRefreshing = true;
			return CommandHandlerAsync(DownloadTypes.Remotely);
		}

		private void SettingsService_SettingsReceived(object sender, SettingsUpdatedEventArgs e)
		{
			SetPricecheckerEnabled(e.Settings.PricecheckerEnabled);

			IsAuthorized = e.Settings.IsAuthorized;
			// Keeps listening until an authorized settings response arrives, then unsubscribes.
			// Price checker and authorization updates therefore stop after the first authorized
			// response.
			if (!e.Settings.IsAuthorized)
			{
				return;
			}

			_settingsUpdateService.SettingsReceived -= SettingsService_SettingsReceived;
		}

		private void SetPricecheckerEnabled(bool enabled)
		{
			IsPricecheckerEnabled = enabled;
		}

		private async void NotificationUpdateService_RemotelyUpdated(object sender, EventArgs e)
		{
			await UpdateNewNotificationsCountAsync().ConfigureAwait(false);
		}

		private async void NotificationUpdateService_NotificationsReadStatusUpdated(object sender, NotificationReadStatusUpdatedEventArgs e)
		{
			await UpdateNewNotificationsCountAsync().ConfigureAwait(false);
		}

		private void IndicatorDescriptionContext_OnVisibilityChanged(object sender, EventArgs e)
		{
			if (!(e is VisibilityChangedEventArgs a))
			{
				return;
			}

			IsIndicatorVisible = a.IsVisible;
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Called from the refresh and from both notification events, so the badge follows both
		/// remote updates and read-status changes.
		/// </summary>
		public async Task UpdateNewNotificationsCountAsync() => NewNotificationCount = await _notificationUpdateService.GetNotReadCountAsync();
		#endregion

		#region Apis
		public virtual async Task InitiallyUpdateAsync()
		{
			if (_isInitiallyUpdated)
			{
				return;
			}

			_isInitiallyUpdated = true;

			// Yields once so that the caller continues before the startup work begins.
			await Task.Delay(1);

			var tasks = new List<Task>();

			IsInitDataLoading = true;
			SetPricecheckerEnabled(_settingsUpdateService.Settings.PricecheckerEnabled);

			if (IsAuthorized)
			{
				// The FCM upload is started only for authorized users.
				tasks.Add(_fcmService.UploadIfNeeded());
			}

			tasks.Add(CommonFuncExtentions.WithTryAsync(() => UpdateNewNotificationsCountAsync()));
			tasks.Add(CommonFuncExtentions.WithTryAsync(() => _notificationUpdateService.UpdateRemotelyAsync()));
			tasks.Add(CommonFuncExtentions.WithTryAsync(() => CheckForMarketUpdatesAsync()));
			// All tasks run concurrently, and only the card and indicator refresh uses
			// DownloadTypes.Both.
			tasks.Add(CommandHandlerAsync(DownloadTypes.Both));

			await Task.WhenAll(tasks).ConfigureAwait(false);
		}

		/// <summary>
		/// Refreshes only notifications and advertisements, bypassing _concurrentBlocker and the
		/// card and indicator downloads, with the loading flag on for the duration.
		/// </summary>
		public async Task CriticalUpdateAsync()
		{
			IsInitDataLoading = true;
			Task notificationsUpdateTask() => _notificationUpdateService.UpdateRemotelyAsync();

			await Task.WhenAll(
				CommonFuncExtentions.WithTryAsync(notificationsUpdateTask),
				_advertisingDataUpdateService.UpdateRemotelyAsync());

			IsInitDataLoading = false;
		}
		#endregion
	}
}
