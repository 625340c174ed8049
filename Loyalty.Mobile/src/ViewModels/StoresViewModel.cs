/*
 * Drives a store screen that shows stores as a name-sorted flat list and as grouped sections
 * (favorites, nearest, the rest), plus a map chapter and a collection chapter. Store data arrives
 * through the store update service's StoresUpdated event, which is marshalled to the main thread;
 * the full reply is kept in _sourceStores, and ChangeResultStoresAsync rebuilds Stores and the
 * groups from it. Area and locality filter items raise events that choose which service query
 * runs, and that query is remembered twice: once to replay on demand and once to rerun when
 * connectivity returns. A free-text search filters _sourceStores in memory without calling the
 * service. InitiallyUpdateAsync must be called to trigger the first load; it runs once per
 * authorization state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.Stores;
using Plugin.Settings.Abstractions;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using SelectedPositionChangedEventArgs = Loyalty.Mobile.ViewModels.Args.SelectedPositionChangedEventArgs;

namespace Loyalty.Mobile.ViewModels
{
    /// <summary>
    /// Overrides CommandHandlerAsync from ExecutableViewModel to reload the default stores;
    /// SetIsLoading, SetSplash and several properties are virtual so subclasses can change how
    /// loading and empty states are shown.
    /// </summary>
    public class StoresViewModel : ExecutableViewModel
    {
        private readonly IStoreUpdateService _storeUpdateService;
        protected ISettings _settings;
        /// <summary>
        /// Query to rerun after connectivity returns; every assignment passes true as the
        /// same-location flag, so StoreUpdateService_OnStoresUpdated applies its result only while
        /// Stores is empty.
        /// </summary>
        protected Func<Task> _onConnectedDelayFunc;
        /// <summary>
        /// Last filter-driven query, keeping the same-location flag from the event that created it;
        /// ExecuteLastStoreUpdateActionAsync replays it.
        /// </summary>
        private Func<Task> _getStoresLastFunc;
        private StoreAreaChooseViewModel _storeAreaChooseViewModel;
        private StoreLocalityChooseViewModel _storeLocalityChooseViewModel;
        private ISettingsUpdateService _settingsUpdateService;
        /// <summary>
        /// Separate once-only guards for InitiallyUpdateAsync, so signing in later still runs the
        /// authorized load once even if the anonymous load already ran.
        /// </summary>
        private bool _nonAuthorizedInitiallyUpdated;
        private bool _authorizedInitiallyUpdated;
        /// <summary>
        /// Visibility the user asked for with the toggle command; the panel is actually shown only
        /// when this is true and the filter is available (see ChangeStoreFilterAccessibility).
        /// </summary>
        private bool _shouldPositioningFilterBeVisible;
        /// <summary>
        /// The item that was selected before the current one, or null after the selection was
        /// cleared; used to return to it on cancel or repeated focus.
        /// </summary>
        private IStoreFilterItem _lastApplyedStoreFilterItem;
        /// <summary>
        /// Read by the SelectedStoreFilterItem setter; when false, selecting a position filter item
        /// does not open its picker.
        /// </summary>
        private bool _shouldShowPicker = true;
        /// <summary>
        /// Re-entrancy guard: while SetProperty raises change notification, any write back through
        /// a binding is ignored.
        /// </summary>
        private bool _selectedStoreFilterItemChangingInternally;
        /// <summary>
        /// Keeps ConnectivityChanged from being subscribed more than once while offline.
        /// </summary>
        private bool _isConnectivityChangedSubscribed;
        /// <summary>
        /// Unfiltered stores from the last accepted update; search and search reset work against
        /// this list, and it stays null until the first update arrives.
        /// </summary>
        private List<StoreViewModel> _sourceStores;
        private readonly IPropertyUpdateService _propertyUpdateService;

        private List<StoreInfoViewModel> _stores;
        /// <summary>
        /// All current stores sorted by name, replaced as a new list on each change rather than
        /// edited in place.
        /// </summary>
        public List<StoreInfoViewModel> Stores
        {
            get => _stores;
            set => SetProperty(ref _stores, value);
        }

        private ObservableCollection<StoreGroupViewModel> _storeGroups;
        /// <summary>
        /// Holds only the non-empty groups, rebuilt by UpdateStoreGroups in the order favorite,
        /// nearest, list.
        /// </summary>
        public ObservableCollection<StoreGroupViewModel> StoreGroups
        {
            get => _storeGroups;
            set => SetProperty(ref _storeGroups, value);
        }

        private StoreGroupViewModel _favoriteStoreGroup;
        public StoreGroupViewModel FavoriteStoreGroup
        {
            get => _favoriteStoreGroup;
            set => SetProperty(ref _favoriteStoreGroup, value);
        }

        private StoreGroupViewModel _nearestStoreGroup;
        public StoreGroupViewModel NearestStoreGroup
        {
            get => _nearestStoreGroup;
            set => SetProperty(ref _nearestStoreGroup, value);
        }

        private StoreGroupViewModel _listStoreGroup;
        public StoreGroupViewModel ListStoreGroup
        {
            get => _listStoreGroup;
            set => SetProperty(ref _listStoreGroup, value);
        }

        public IEnumerable<IChapter> Chapters { get; private set; }

        private IChapter _currentChapter;
        public IChapter CurrentChapter
        {
            get => _currentChapter;
            // Switching chapter hides store details and the filter panel; the IsStoreFilterVisible
            // setter also clears the selected filter item.
            set
            {
                if (_currentChapter == value)
                {
                    return;
                }

                AreStoreDetailsVisible = false;
                IsStoreFilterVisible = false;
                var last = _currentChapter;
                SetProperty(ref _currentChapter, value);

                // On the first assignment (from the constructor) there is no previous chapter, so
                // StoreFilters, which is not yet assigned at that point, is not touched.
                if (last != null)
                {
                    foreach (IPositionStoreFilterItem storeFilterItem in StoreFilters.OfType<IPositionStoreFilterItem>())
                    {
                        storeFilterItem.SetVisible(false);
                    }
                    SelectedStoreFilterItem = null;
                }
                // Lets the newly shown chapter react to being selected; a null value here would
                // throw.
                _currentChapter.OnSelected();
            }
        }

        public ICommand DisplayStorePropertiesCommand { get; }
        public ICommand ShowRouteRequestedCommand { get; }
        public ICommand DisplayStoreOnMapCommand { get; }

        public ICustomerProvider CustomerProvider { get; private set; }

        
        private bool _isStoreFilterAvailable;
        public bool IsStoreFilterAvailable
        {
            get => _isStoreFilterAvailable;
            // ChangePositioningFilterVisibilityCommand's can-execute reads this property, so it is
            // re-queried on every write.
            private set
            {
                SetProperty(ref _isStoreFilterAvailable, value);
                (ChangePositioningFilterVisibilityCommand as Command)?.ChangeCanExecute();
            }
        }

        
        private bool _isStoreFilterVisible;
        public bool IsStoreFilterVisible
        {
            get => _isStoreFilterVisible;
            // Hiding the panel clears the selected filter item before the flag itself is stored.
            set
            {
                if (value == false)
                {
                    SelectedStoreFilterItem = null;
                }
                SetProperty(ref _isStoreFilterVisible, value);
            }
        }

        private IStoreFilterItem _selectedStoreFilterItem;
        public IStoreFilterItem SelectedStoreFilterItem
        {
            get => _selectedStoreFilterItem;
            // Selecting a position item opens its picker even when it is already selected, so the
            // same item can be reopened. When the value really changes, the previous item becomes
            // the last applied one and its picker is hidden. Example: A selected, pick B gives B
            // shown, last applied A, A hidden. Clearing to null instead sets the last applied item
            // to null, so no picker is hidden by that write.
            set
            {
                if (_selectedStoreFilterItemChangingInternally)
                {
                    return;
                }

                if (value is IPositionStoreFilterItem positionStoreFilterItem && _shouldShowPicker)
                {
                    positionStoreFilterItem.SetVisible(true);
                }

                if (_selectedStoreFilterItem == value)
                {
                    return;
                }

                _lastApplyedStoreFilterItem = value is null ? null : _selectedStoreFilterItem;

                _selectedStoreFilterItemChangingInternally = true;
                SetProperty(ref _selectedStoreFilterItem, value);
                _selectedStoreFilterItemChangingInternally = false;

                if (_lastApplyedStoreFilterItem is IPositionStoreFilterItem lastApplyedStoreFilterItem)
                {
                    lastApplyedStoreFilterItem.SetVisible(false);
                }
            }
        }

        public List<IStoreFilterItem> StoreFilters { get; }

        
        private bool _isStoreNameAvailalbe;
        public bool IsStoreNameAvailable
        {
            get => _isStoreNameAvailalbe;
            set => SetProperty(ref _isStoreNameAvailalbe, value);
        }

        private bool _isRefreshing;
        public virtual bool IsRefreshing
        {
            get => _isRefreshing;
            set => SetProperty(ref _isRefreshing, value);
        }

        private bool _isBarIconStar;
        public bool IsBarIconStar
        {
            get => _isBarIconStar;
            set => SetProperty(ref _isBarIconStar, value);
        }
        
        private string _searchValue;
        public string SearchValue
        {
            get => _searchValue;
            set
            {
                // Null and empty count as the same value, so switching between them does not
                // trigger filtering; every other write calls FilterStores, even when SetProperty
                // finds no change.
                if (string.IsNullOrEmpty(_searchValue) && string.IsNullOrEmpty(value))
                {
                    return;
                }
                
                SetProperty(ref _searchValue, value);
                FilterStores(value);
            }
        }
        
        public ICommand ClearFilterParameterCommand { get; }
        public ICommand ChangePositioningFilterVisibilityCommand { get; }
        public ICommand ShowFavoriteStoresCommand { get; }
        public ICommand StoreFilterItemCancelCommand { get; }
        public ICommand StoreFilterItemSelectedItemRepeatRequestCommand { get; }

        public StoreLocationViewModel StoreLocationViewModel { get; }
        /// <summary>
        /// Supplied from outside and may stay null: this class runs the first after each favorite
        /// toggle and the second after switching the favorites-only view.
        /// </summary>
        public ICommand ChangeStoreFavoriteStatusCommand { get; set; }
        public ICommand ShowOnlyFavoriteStoresCommand { get; set; }
        public virtual ICommand SetFavoriteCommand { get; }
        
        private bool _isPullToRefreshEnabled;
        public bool IsPullToRefreshEnabled
        {
            get => _isPullToRefreshEnabled;
            set => SetProperty(ref _isPullToRefreshEnabled, value);
        }
        
        private bool _isLoading;
        public virtual bool IsLoading
        {
            get => _isLoading;
            private set => SetProperty(ref _isLoading, value);
        }
        
        private bool _isLoadingBackgroundVisible;
        public virtual bool IsLoadingBackgroundVisible
        {
            get => _isLoadingBackgroundVisible;
            protected set => SetProperty(ref _isLoadingBackgroundVisible, value);
        }
        
        private bool _isSplashVisible;
        public virtual bool IsSplashVisible
        {
            get => _isSplashVisible;
            set => SetProperty(ref _isSplashVisible, value);
        }
        
        private string _splashHeader;
        public virtual string SplashHeader
        {
            get => _splashHeader;
            set => SetProperty(ref _splashHeader, value);
        }
        
        private string _splashDescription;
        public virtual string SplashDescription
        {
            get => _splashDescription;
            set => SetProperty(ref _splashDescription, value);
        }

        private StoreViewModel _selectedStore;
        public StoreViewModel SelectedStore
        {
            get => _selectedStore;
            set => SetProperty(ref _selectedStore, value);
        }
        
        private bool _areStoreDetailsVisible;
        public bool AreStoreDetailsVisible
        {
            get => _areStoreDetailsVisible;
            // Hiding the details also drops the selected store.
            set
            {
                SetProperty(ref _areStoreDetailsVisible, value);

                if (_areStoreDetailsVisible == false)
                {
                    SelectedStore = null;
                }
            }
        }
        
        private bool _areStorePrpertiesLoading;
        public bool AreStorePrpertiesLoading
        {
            get => _areStorePrpertiesLoading;
            set => SetProperty(ref _areStorePrpertiesLoading, value);
        }

        /// <summary>
        /// Creates the three fixed groups once; later loads clear and refill these same instances,
        /// so references held by bindings stay valid.
        /// </summary>
        public StoresViewModel(ICustomerProvider customerProvider, ISettings settings,
            IStoreUpdateService storeUpdateService, ISettingsUpdateService settingsUpdateService,
            IPropertyUpdateService propertyUpdateService, StoreAreaChooseViewModel chooseAreaViewModel,
            StoreLocalityChooseViewModel chooseLocalityViewModel, StoreCollectionViewModel storeCollectionViewModel,
            StoreLocationViewModel storeLocationViewModel)
        {
            CustomerProvider = customerProvider;
            ClearFilterParameterCommand = new Command(ClearTypeFilterCommandHandler);
            StoreFilterItemCancelCommand = new Command(StoreFilterItemCancelCommandHandler);
            SetFavoriteCommand = new Command(SetFavoriteCommandHandler);

            FavoriteStoreGroup = new StoreGroupViewModel
            {
                Type = StoreGroupType.Favorite,
                Title = AppResources.FavoriteStoreGroupName
            };
            NearestStoreGroup = new StoreGroupViewModel
            {
                Type = StoreGroupType.Nearest,
                Title = AppResources.NearestStoreGroupName
            };
            ListStoreGroup = new StoreGroupViewModel
            {
                Type = StoreGroupType.List,
                Title = AppResources.ListStoreGroupName
            };

            _storeAreaChooseViewModel = chooseAreaViewModel;
            _storeLocalityChooseViewModel = chooseLocalityViewModel;
            _propertyUpdateService = propertyUpdateService;

            // Filter item events are wired only when the location filter feature is on; otherwise
            // InitiallyUpdateAsync loads all stores directly.
            if (CustomerProvider.StoreLocationFilterEnabled)
            {
                _storeAreaChooseViewModel.FocusRequested += StoreFilterItem_FocusRequested;
                _storeAreaChooseViewModel.OnAvailable += StoreFilterItem_OnAvailable;
                _storeLocalityChooseViewModel.SelectedItemChanged += ChooseLocalityViewModel_SelectedItemChanged;
                _storeLocalityChooseViewModel.FocusRequested += StoreFilterItem_FocusRequested;
                _storeLocalityChooseViewModel.OnAvailable += StoreFilterItem_OnAvailable;
            }

            _settings = settings;
            _storeUpdateService = storeUpdateService;
            // The service raises this off the main thread; the store groups are bound to the list.
            _storeUpdateService.StoresUpdated += (s, e) => Device.BeginInvokeOnMainThread(() => StoreUpdateService_OnStoresUpdated(s, e));

            _settingsUpdateService = settingsUpdateService;
            // The settings update is started without being awaited; if it has not finished yet,
            // SettingsReceived updates IsStoreNameAvailable once when it does.
            _settingsUpdateService.UpdateAsync();

            if (_settingsUpdateService.IsUpdated == false)
            {
                _settingsUpdateService.SettingsReceived += SettingsService_SettingsReceived;
            }

            // The location chapter comes first; DefaultCurrentChapter and
            // DisplayStoreOnMapCommandHandler look it up by type.
            Chapters = new List<IChapter> {storeLocationViewModel, storeCollectionViewModel};
            CurrentChapter = storeLocationViewModel;
            StoreLocationViewModel = storeLocationViewModel;

            DisplayStorePropertiesCommand = new Command(async x => { await DisplayStorePropertiesCommandHandlerAsync(x).ConfigureAwait(false); });
            ShowRouteRequestedCommand = new Command(ShowRouteRequestedCommandHandler);
            DisplayStoreOnMapCommand = new Command(DisplayStoreOnMapCommandHandler);
            // Can execute only while IsStoreFilterAvailable is true.
            ChangePositioningFilterVisibilityCommand = new Command(async x => { await ChangePositioningFilterVisibilityCommandHandlerAsync(x).ConfigureAwait(false); },
                x => IsStoreFilterAvailable);
            ShowFavoriteStoresCommand = new Command(ShowFavoriteStoresCommandHandler);
            StoreFilterItemSelectedItemRepeatRequestCommand = new Command(async x => { await StoreFilterItemSelectedItemRepeatRequestCommandHandlerAsync(x).ConfigureAwait(false); });
            
            // Only the members that implement IPositionStoreFilterItem get their pickers shown or
            // hidden elsewhere in this class.
            StoreFilters = new List<IStoreFilterItem> {_storeAreaChooseViewModel, _storeLocalityChooseViewModel};

            // Starting with empty collections lets the Any() checks that run before the first load
            // work without a null check.
            Stores = new List<StoreInfoViewModel>();
            StoreGroups = new ObservableCollection<StoreGroupViewModel>();
            IsStoreNameAvailable = _settingsUpdateService.Settings.IsStoreNameAvailable;
        }

        /// <summary>
        /// Toggles a favorites-only view: the nearest and list groups are each removed if shown, or
        /// re-appended if hidden and non-empty. Example: [Favorite, List] becomes [Favorite], and a
        /// second call restores [Favorite, List]. Does nothing unless a favorite group is shown,
        /// and the parameter must be a bool, because the cast throws on anything else.
        /// </summary>
        private void ShowFavoriteStoresCommandHandler(object parameter)
        {
            if (StoreGroups.All(x => !x.Type.Equals(StoreGroupType.Favorite)))
            {
                return;
            }

            IsBarIconStar = !(bool) parameter;

            var nearest = StoreGroups.FirstOrDefault(x => x.Type.Equals(StoreGroupType.Nearest));
            if (nearest != null)
            {
                StoreGroups.Remove(nearest);
            }
            else if (NearestStoreGroup.Any())
            {
                StoreGroups.Add(NearestStoreGroup);
            }

            var list = StoreGroups.FirstOrDefault(x => x.Type.Equals(StoreGroupType.List));
            if (list != null)
            {
                StoreGroups.Remove(list);
            }
            else if (ListStoreGroup.Any())
            {
                StoreGroups.Add(ListStoreGroup);
            }

            StoreGroups.OrderBy(x => (int) x.Type);
            
            ShowOnlyFavoriteStoresCommand?.Execute(this);
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself on the first settings it receives.
        /// </summary>
        private void SettingsService_SettingsReceived(object sender, SettingsUpdatedEventArgs e)
        {
            _settingsUpdateService.SettingsReceived -= SettingsService_SettingsReceived;
            IsStoreNameAvailable = e.Settings.IsStoreNameAvailable;
        }

        private void StoreFilterItem_OnAvailable(object sender, EventArgs e)
        {
            ChangeStoreFilterAccessibility();
        }

        /// <summary>
        /// Focusing the item that is already selected returns to the previously applied item (or
        /// clears the selection); focusing any other item selects it.
        /// </summary>
        private void StoreFilterItem_FocusRequested(object sender, EventArgs e)
        {
            if (!(sender is IPositionStoreFilterItem positionStoreFilterItem))
            {
                return;
            }

            if (positionStoreFilterItem == SelectedStoreFilterItem)
            {
                SetSelectedStoreFilterItemWithRespectToLastApplyed();
            }
            else
            {
                SelectedStoreFilterItem = positionStoreFilterItem;
            }
        }

        /// <summary>
        /// Accepts an update unless it is a same-location refresh while stores are already shown,
        /// so same-location replies only fill an empty screen. An empty result shows a splash that
        /// depends on connectivity, and being offline subscribes once to ConnectivityChanged so
        /// _onConnectedDelayFunc can rerun later. IsRefreshing is cleared whether or not the update
        /// was applied.
        /// </summary>
        private async void StoreUpdateService_OnStoresUpdated(object sender, StoreUpdatedEventArg e)
        {
            if (e.SameLocationUpdate == false || (e.SameLocationUpdate && Stores.Any() == false))
            {
                // Reuses the list when the event already carries a List, instead of copying it.
                _sourceStores = e.Stores as List<StoreViewModel> ?? e.Stores.ToList();
                await ChangeResultStoresAsync(_sourceStores);

                if (Stores.Any())
                {
                    SetIsLoading(false);
                    IsSplashVisible = false;
                }
                else
                {
                    if (_connectivity.IsConnected == false)
                    {
                        SetSplash(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription);
                    }
                    else
                    {
                        SetSplash(AppResources.NoDataToDisplay, AppResources.PleaseUseFilter);
                    }
                }

                if (_connectivity.IsConnected == false && _isConnectivityChangedSubscribed == false)
                {
                    _isConnectivityChangedSubscribed = true;
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                }
            }

            IsRefreshing = false;
        }

        /// <summary>
        /// Forwards a store's show-on-map request to DisplayStoreOnMapCommand; senders that are not
        /// StoreViewModel are ignored.
        /// </summary>
        private void StoreOnShowOnMapRequest(object sender, EventArgs e)
        {
            if (!(sender is StoreViewModel storeViewModel))
            {
                return;
            }

            DisplayStoreOnMapCommand?.Execute(storeViewModel);
        }

        /// <summary>
        /// When GetDefaultStoresAsync reports true, IsRefreshing stays set and is left for
        /// StoreUpdateService_OnStoresUpdated to clear; otherwise it is cleared here.
        /// </summary>
        protected async override Task CommandHandlerAsync(object parameter)
        {
            IsRefreshing = true;

            var isContinue = await GetDefaultStoresAsync();

            if (isContinue)
            {
                return;
            }

            IsRefreshing = false;
        }

        /// <summary>
        /// Shows details at once when the store has non-permanent properties, has no Id, or was
        /// already fetched; otherwise it fetches the properties by Id, merges them in, drops the
        /// Name and Address entries, and then shows the panel.
        /// </summary>
        private async Task DisplayStorePropertiesCommandHandlerAsync(object parameter)
        {
            if (!(parameter is StoreViewModel storeViewModel))
            {
                return;
            }

            SelectedStore = storeViewModel;

            if (storeViewModel.Properties.Any(x => x.IsPermanent == false) ||
                storeViewModel.Id.HasValue == false || storeViewModel.HasRemotelyUpdated)
            {
                AreStoreDetailsVisible = true;
                return;
            }

            await CommonFuncExtentions.WithTryAsync(
                () => _propertyUpdateService.UpdateRemotelyAsync(storeViewModel.Id.Value), p =>
                {
                    // Set before the empty check, so an empty reply also counts as fetched and is
                    // not requested again.
                    storeViewModel.HasRemotelyUpdated = true;
                    if (p == null || p.Any() == false)
                    {
                        return;
                    }

                    if(p.Count().Equals(0) == false)
                    {
                        // Merges the fetched items into the existing list, with the comparison
                        // placing each new item by its Position.
                        storeViewModel.Properties.ChangeWithPermanent(p, null,
                            (addingElement,collectionElement)=>addingElement.Position > collectionElement.Position);
                    }
                }, null);

            PropertiesRemoveAtItem(storeViewModel, AppResources.Name);
            PropertiesRemoveAtItem(storeViewModel, AppResources.Address);
            AreStorePrpertiesLoading = false;
            AreStoreDetailsVisible = true;

        }

        /// <summary>
        /// Removes the first property whose Name equals the given text; the Any check prevents
        /// RemoveAt being called with the -1 that IndexOf returns for no match.
        /// </summary>
        private void PropertiesRemoveAtItem(StoreViewModel storeViewModel, string name)
        {
            if (storeViewModel.Properties.Any(x => x.Name == name))
            {

                storeViewModel.Properties.RemoveAt(storeViewModel.Properties.IndexOf(storeViewModel.Properties
                    .Where(x => x.Name == name).FirstOrDefault()));
            }
        }

        private async void ShowRouteRequestedCommandHandler(object parameter)
        {
            if (!(parameter is StoreViewModel storeViewModel))
            {
                return;
            }
            
            // CoordX is passed as latitude and CoordY as longitude; both must have values, or
            // .Value throws.
            var location = new Location((double)storeViewModel.CoordX.Value, (double)storeViewModel.CoordY.Value);
            var optionsMap = new MapLaunchOptions()
            {
                Name = storeViewModel.Address, NavigationMode = NavigationMode.Driving
            };

            // If no map app can open the location, the user is asked whether to install one; a
            // store page is opened for the platform, with iOS using a different link.
            try
            {
                await Map.OpenAsync(location, optionsMap);
            }
            catch
            {
                var installMapApp = await Application.Current.MainPage.DisplayAlert(AppResources.InstalledApplicationRequiredCaption,
                        AppResources.InstalledMapsRequiredDescription, AppResources.Ok, AppResources.Cancel);

                if (!installMapApp)
                {
                    return;
                }

                var installUrl = "market://details?id=com.google.android.apps.maps";

                if (Device.RuntimePlatform.Equals(Device.iOS))
                {
                    installUrl = "https://apps.apple.com/app/maps/id915056765";
                }

                await Launcher.TryOpenAsync(installUrl);
            }
        }

        /// <summary>
        /// Always switches to the location chapter, even for a non-store parameter; for a store it
        /// then hides details and the filter and lets that chapter's command show the store on the
        /// map.
        /// </summary>
        private void DisplayStoreOnMapCommandHandler(object parameter)
        {
            var storeLocationViewModel = Chapters.OfType<StoreLocationViewModel>().SingleOrDefault();
            if (storeLocationViewModel == null)
            {
                return;
            }

            CurrentChapter = storeLocationViewModel;

            if (!(parameter is StoreViewModel storeViewModel))
            {
                return;
            }

            AreStoreDetailsVisible = false;
            IsStoreFilterVisible = false;
            storeLocationViewModel.DisplayStoreOnMapCommand.Execute(storeViewModel);
        }

        /// <summary>
        /// Three cases: a locality chosen queries by locality; no locality but an area queries by
        /// area, with the title set to "not indicated"; neither queries all stores. Each case keeps
        /// a reconnect version (same-location true) and a replay version (the event's flag). On
        /// failure the locality choice is undone and the splash recalculated.
        /// </summary>
        private async void ChooseLocalityViewModel_SelectedItemChanged(object sender, SelectedPositionChangedEventArgs e)
        {
            SelectedStoreFilterItem = null;

            if (e.SelectedItem == null)
            {
                if (e.SelectedDependencyItem != null)
                {
                    _storeLocalityChooseViewModel.UpdateSelectedLocalityTitle(AppResources.NotIndicated);
                    Func<bool, Task> getStoresFunc = x => _storeUpdateService.GetByAreaAsync(e.SelectedDependencyItem.Id, x);
                    _onConnectedDelayFunc = () => getStoresFunc(true);
                    _getStoresLastFunc = () => getStoresFunc(e.SameLocatioUpdate);
                    await GetStoresAsync(() => getStoresFunc(e.SameLocatioUpdate),
                        () =>
                        {
                            _storeLocalityChooseViewModel.UndoSelectedItem();
                            DefineSplash();
                        }).ConfigureAwait(false);
                }
                else
                {
                    Func<bool, Task> getStoresFunc = x => _storeUpdateService.GetAllAsync(x);
                    _onConnectedDelayFunc = () => getStoresFunc(true);
                    _getStoresLastFunc = () => getStoresFunc(e.SameLocatioUpdate);
                    await GetStoresAsync(() => getStoresFunc(e.SameLocatioUpdate),
                        () =>
                        {
                            _storeLocalityChooseViewModel.UndoSelectedItem();
                            DefineSplash();
                        }).ConfigureAwait(false);
                }
            }
            else
            {
                Func<bool, Task> getStoresFunc = x => _storeUpdateService.GetByLocalityAsync(e.SelectedItem.Id, x);
                _onConnectedDelayFunc = () => getStoresFunc(true);
                _getStoresLastFunc = () => getStoresFunc(e.SameLocatioUpdate);
                await GetStoresAsync(() => getStoresFunc(e.SameLocatioUpdate), () =>
                {
                    _storeLocalityChooseViewModel.UndoSelectedItem();
                    DefineSplash();
                }).ConfigureAwait(false);
                
                // The locality title is updated only after the request has completed.
                _storeLocalityChooseViewModel.UpdateSelectedLocalityTitle(e.SelectedItem.Name);
            }

            SetIsLoading(false);
        }

        /// <summary>
        /// Shows the loading state unless a pull-to-refresh is running, then awaits a 10 ms delay
        /// before starting the request. Exceptions go to exceptionAction; loading is not cleared
        /// here, so callers or the update handler must clear it.
        /// </summary>
        private async Task GetStoresAsync(Func<Task> getStoresFunc, Action exceptionAction)
        {
            if (IsRefreshing == false)
            {
                SetIsLoading(true);
                await Task.Delay(10);
            }

            if (getStoresFunc == null)
            {
                return;
            }

            await getStoresFunc.WithTryAsync(null, ex =>
            {
                exceptionAction?.Invoke();
            }).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Disconnect events are ignored. On reconnect the handler unsubscribes and resets the
        /// flag, so a later offline update can subscribe again; then it reruns the saved query,
        /// showing loading only if no stores are displayed.
        /// </summary>
        private async void Connectivity_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            if (e.IsConnected == false)
            {
                return;
            }

            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _isConnectivityChangedSubscribed = false;

            if (_onConnectedDelayFunc == null)
            {
                return;
            }
            
            if (!this.Stores.Any())
            {
                SetIsLoading(true);
            }

            await GetStoresAsync(_onConnectedDelayFunc, 
            () =>
            {
                _storeLocalityChooseViewModel.UndoSelectedItem();
                DefineSplash();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Available only when authorized and at least one filter item is available; visible only
        /// when the user asked for it and it is available.
        /// </summary>
        private void ChangeStoreFilterAccessibility()
        {
            IsStoreFilterAvailable = _settingsUpdateService.Settings.IsAuthorized &&
                                     (_storeAreaChooseViewModel.IsAvailable || _storeLocalityChooseViewModel.IsAvailable);
            IsStoreFilterVisible = _shouldPositioningFilterBeVisible && _isStoreFilterAvailable;
        }
        
        /// <summary>
        /// Emptying the search makes FilterStores restore the full list.
        /// </summary>
        private void ClearTypeFilterCommandHandler(object b)
        {
            SearchValue = string.Empty;
        }
        
        /// <summary>
        /// An empty search restores the full list: it shows loading, waits 150 ms, then hides
        /// loading and the splash. It does nothing before the first load, or when the shown count
        /// already equals the source count. Any other text is matched against each store's ToString
        /// output.
        /// </summary>
        private async void FilterStores(string searchValue)
        {
            var isBackClick = string.IsNullOrEmpty(searchValue);

            if (_sourceStores == null)
            {
                return;
            }

            if (Stores.Count == _sourceStores.Count && isBackClick)
            {
                return;
            }

            if (isBackClick)
            {
                SetIsLoading(true);
                await Task.Delay(150);
                await ChangeResultStoresAsync(_sourceStores).ConfigureAwait(false);
                SetIsLoading(false);
                IsSplashVisible = false;
                return;
            }

            // Only the search text is lowercased, so a match depends on the case ToString
            // produces; "Main" is searched for as "main".
            var filteredStores = _sourceStores.Where(x => x.ToString().Contains(searchValue.ToLower()));

            await ChangeResultStoresAsync(filteredStores).ConfigureAwait(false);
        }

        /// <summary>
        /// Shows the no-data splash when Stores is empty, and hides the splash otherwise.
        /// </summary>
        protected void DefineSplash()
        {
            if (!Stores.Any())
            {
                SetSplash(AppResources.NoDataToDisplay, AppResources.PleaseUseFilter);
            }
            else
            {
                IsSplashVisible = false;
            }
        }

        /// <summary>
        /// Toggles the filter panel the user asked for. Opening it clears the search. Closing it
        /// reloads the default stores if the chosen area or locality is not domestic; otherwise, if
        /// a filter item was selected, it replays the last query. An unset choice counts as
        /// domestic.
        /// </summary>
        private async Task ChangePositioningFilterVisibilityCommandHandlerAsync(object b)
        {
            // Captured before ChangeStoreFilterAccessibility runs, because hiding the panel clears
            // the selected item.
            var hasAppliedStoreFilterItem = _selectedStoreFilterItem != null;
            _shouldPositioningFilterBeVisible = !IsStoreFilterVisible;
            var isLocalityFilterAreaAvailable = _storeLocalityChooseViewModel.SelectedItem == null
                                                || _storeLocalityChooseViewModel.SelectedItem != null &&
                                                _storeLocalityChooseViewModel.SelectedItem.IsDomestic;
            var isAreaFilterAreaAvailable = _storeAreaChooseViewModel.SelectedItem == null
                                            || _storeAreaChooseViewModel.SelectedItem != null &&
                                            _storeAreaChooseViewModel.SelectedItem.IsDomestic;

            if (_shouldPositioningFilterBeVisible)
            {
                ClearTypeFilterCommandHandler(null);
            }
            ChangeStoreFilterAccessibility();

            if (_shouldPositioningFilterBeVisible == false)
            {
                if (isLocalityFilterAreaAvailable == false || isAreaFilterAreaAvailable == false)
                {
                    await GetDefaultStoresAsync().ConfigureAwait(false);
                }
                else if (hasAppliedStoreFilterItem)
                {
                    await ExecuteLastStoreUpdateActionAsync().ConfigureAwait(false);
                }
            }
        }

        private void StoreFilterItemCancelCommandHandler(object b)
        {
            SetSelectedStoreFilterItemWithRespectToLastApplyed();
        }

        /// <summary>
        /// Returns to the last applied item only when that item allows selection on return;
        /// otherwise the selection is cleared.
        /// </summary>
        private void SetSelectedStoreFilterItemWithRespectToLastApplyed()
        {
            SelectedStoreFilterItem = _lastApplyedStoreFilterItem is null || _lastApplyedStoreFilterItem.SelectOnReturn == false 
                ? null : _lastApplyedStoreFilterItem;
        }

        private Task StoreFilterItemSelectedItemRepeatRequestCommandHandlerAsync(object b)
        {
            return ExecuteLastStoreUpdateActionAsync();
        }

        /// <summary>
        /// Clears the selection without opening any picker, then reruns the last filter query; on
        /// failure only the splash is recalculated, and the filter choice is kept.
        /// </summary>
        private async Task ExecuteLastStoreUpdateActionAsync()
        {
            _shouldShowPicker = false;
            SelectedStoreFilterItem = null;
            _shouldShowPicker = true;

            if (_getStoresLastFunc == null)
            {
                return;
            }

            await GetStoresAsync(() => _getStoresLastFunc(), () =>
            {
                DefineSplash();
            }).ConfigureAwait(false);
        }

        /// <summary>
        /// Without an available area filter, this loads all stores (also used after reconnect) and
        /// returns false. Otherwise it returns whatever the locality chooser's
        /// SetDomesticSelectedItemAsync reports.
        /// </summary>
        private async Task<bool> GetDefaultStoresAsync()
        {
            if (_storeAreaChooseViewModel.IsAvailable == false)
            {
                 _onConnectedDelayFunc = async () => await _storeUpdateService.GetAllAsync(true).ConfigureAwait(false);
                await GetStoresAsync(() => _storeUpdateService.GetAllAsync(true), null).ConfigureAwait(false);
                return false;
            }
            
            return await _storeLocalityChooseViewModel.SetDomesticSelectedItemAsync();
        }

        /// <summary>
        /// Sorting runs on a thread-pool thread. Stores is then replaced, and the groups are
        /// refilled from the unsorted input: favorites go to one group and the rest to the list
        /// group, while the nearest group is only cleared. UpdateStoreGroups sorts each group
        /// itself.
        /// </summary>
        private async Task ChangeResultStoresAsync(IEnumerable<StoreViewModel> newStores)
        {

            var stores = newStores as List<StoreViewModel> ?? newStores.ToList(); 
            var items = await Task.Run(() => stores
                    .OrderBy(x => x.Name).ToList());

            // Cast throws unless every StoreViewModel is a StoreInfoViewModel.
            Stores = items.Cast<StoreInfoViewModel>().ToList();
            
            FavoriteStoreGroup.Clear();
            ListStoreGroup.Clear();
            NearestStoreGroup.Clear();
            
            stores.ForEach(x =>
            {
                if (x.IsFavorite)
                {
                    FavoriteStoreGroup.Add(x);
                    return;
                }
                
                ListStoreGroup.Add(x);
            });
            
            UpdateStoreGroups();
        }

        /// <summary>
        /// Rebuilds StoreGroups from scratch in fixed order, skipping empty groups, so an empty
        /// favorites group takes no section.
        /// </summary>
        private void UpdateStoreGroups()
        {
            StoreGroups.Clear();

            if (FavoriteStoreGroup.Any())
            {
                UpdateSeparatorVisibility(FavoriteStoreGroup);
                StoreGroupsOrdered(FavoriteStoreGroup);
            }

            if (NearestStoreGroup.Any())
            {
                UpdateSeparatorVisibility(NearestStoreGroup);
                StoreGroupsOrdered(NearestStoreGroup);
            }

            if (ListStoreGroup.Any())
            {
                UpdateSeparatorVisibility(ListStoreGroup);
                StoreGroupsOrdered(ListStoreGroup);
            }
        }

        /// <summary>
        /// Sorts the group in place by clearing and re-adding its items, so the group instance
        /// stays the same, then appends it to StoreGroups.
        /// </summary>
        private void StoreGroupsOrdered(StoreGroupViewModel sourceList)
        {
            var ordered = sourceList.OrderBy(x => x.Name).ToList();
            sourceList.Clear();
            
            foreach (var item in ordered)
            {
                sourceList.Add(item);
            }
            
            StoreGroups.Add(sourceList);
        }

        /// <summary>
        /// Shows the separator on every item, then hides it on the item that is last at the time of
        /// the call; an empty group is left unchanged.
        /// </summary>
        private void UpdateSeparatorVisibility(StoreGroupViewModel stores)
        {
            stores.ForEach(x => { x.IsSeparatorVisible = true; });
            var lastItem = stores.LastOrDefault();
            if (lastItem == null)
            {
                return;
            }

            lastItem.IsSeparatorVisible = false;
        }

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
        
        /// <summary>
        /// Flips the favorite flag, moves the store between groups and rebuilds the sections, then
        /// reapplies separators after sorting. The outside command is notified, and the new status
        /// is saved through the service only when the store has an Id; without one the change stays
        /// local.
        /// </summary>
        private void SetFavoriteCommandHandler(object parameter)
        {
            if (!(parameter is StoreViewModel store))
            {
                return;
            }

            store.IsFavorite = !store.IsFavorite;

            if (store.IsFavorite)
            {
                ListStoreGroup.Remove(store);
                FavoriteStoreGroup.Add(store);
            }
            else
            {
                FavoriteStoreGroup.Remove(store);
                ListStoreGroup.Add(store);
            }

            UpdateStoreGroups();
            UpdateSeparatorVisibility(FavoriteStoreGroup);
            UpdateSeparatorVisibility(ListStoreGroup);
            
            ChangeStoreFavoriteStatusCommand?.Execute(store);
            
            if(store.Id.HasValue == false)
            {
                return;
            }
            _storeUpdateService?.SetStoreFavoriteStatus(store.Id.Value, store.IsFavorite);
        }

        

        /// <summary>
        /// Each branch runs once. The anonymous branch waits one second, then loads the stores that
        /// do not depend on an account, clearing loading and recalculating the splash on failure.
        /// The authorized branch turns off pull-to-refresh, loads all stores directly when the
        /// location filter feature is off, and always updates the area chooser.
        /// </summary>
        public async Task InitiallyUpdateAsync()
        {
            if (!_settingsUpdateService.Settings.IsAuthorized)
            {
                if (_nonAuthorizedInitiallyUpdated)
                {
                    return;
                }

                // The guard is set before the first await, so a second call made while the load is
                // still running returns immediately.
                _nonAuthorizedInitiallyUpdated = true;
                SetIsLoading(true);
                await Task.Delay(1000);
                await (new Func<Task>(() => _storeUpdateService.GetNonAccountBasedStoresAsync() )).WithTryAsync(null, ex =>
                {
                    SetIsLoading(false);
                    DefineSplash();
                }).ConfigureAwait(false);
            }
            else
            {
                if (_authorizedInitiallyUpdated)
                {
                    return;
                }

                SetIsLoading(true);
                IsPullToRefreshEnabled = false;
                
                _authorizedInitiallyUpdated = true;

                if (CustomerProvider.StoreLocationFilterEnabled == false)
                {
                    Func<bool, Task> getStoresFunc = x => _storeUpdateService.GetAllAsync(x);
                    _onConnectedDelayFunc = async () => await getStoresFunc(true).ConfigureAwait(false);

                    await GetStoresAsync( () => getStoresFunc(false), null);
                }

                await _storeAreaChooseViewModel.UpdateAsync().ConfigureAwait(false);
            }
        }
        
        /// <summary>
        /// Hides all pickers, clears the selection, and hides the filter along with the user's
        /// visibility request; loaded stores and the once-only guards are kept.
        /// </summary>
        public virtual void Reset()
        {
            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            foreach (IPositionStoreFilterItem storeFilterItem in StoreFilters.OfType<IPositionStoreFilterItem>())
            {
                storeFilterItem.SetVisible(false);
            }

            SelectedStoreFilterItem = null;
            IsStoreFilterVisible = _shouldPositioningFilterBeVisible = false;
        }

        /// <summary>
        /// Returns to the location chapter; the setter does nothing when it is already current.
        /// </summary>
        public void DefaultCurrentChapter()
        {
            CurrentChapter = Chapters.FirstOrDefault(x => x is StoreLocationViewModel);
        }
    }
}
