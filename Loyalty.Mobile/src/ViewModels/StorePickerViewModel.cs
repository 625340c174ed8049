/*
 * Loads the stores a user can pick from, filters them by a search string, and selects the nearest
 * one by location. InitiallyUpdateAsync drives the sequence. It gets stores from local storage or,
 * when none qualify, from the remote service, and assigns the same list to FilteredStores and
 * Stores. It then checks or requests location permission and, if granted, picks the store closest
 * to the last known position. Assigning Stores completes _storeUpdatingTaskCompletionSource, which
 * DefineNearestStoreAsync awaits. Setting SearchValue refilters FilteredStores, and both a tapped
 * store and the nearest store are reported through OnSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using AutoMapper;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.Stores;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class StorePickerViewModel : BindableBaseViewModel
    {
        protected IStoreUpdateService _storeUpdateService;
        protected ISettingsUpdateService _settingsUpdateService;
        protected IMapper _mapper;
        protected IDeviceService _deviceService = DependencyService.Get<IDeviceService>();
        /// <summary>
        /// Created once per view model, so only the first assignment to Stores completes it;
        /// TrySetResult on later assignments has no effect.
        /// </summary>
        protected TaskCompletionSource<bool> _storeUpdatingTaskCompletionSource = new TaskCompletionSource<bool>();
        private IEssentials _essentials;
        private List<StoreInfoViewModel> _stores;
        private List<StoreInfoViewModel> _filteredStores;
        private bool _isStoreNameAvailalbe;
        private string _searchValue;
        private bool _isLoading;
        private string _selectedMode;

        public event EventHandler<StoreSelectedArgs> OnSelected;

        public List<StoreInfoViewModel> Stores
        {
            get => _stores;
            private set
            {
                SetProperty(ref _stores, value);
                _storeUpdatingTaskCompletionSource.TrySetResult(true);
            }
        }

        public List<StoreInfoViewModel> FilteredStores { get => _filteredStores; set => SetProperty(ref _filteredStores, value); }

        public bool IsStoreNameAvailable { get => _isStoreNameAvailalbe; set => SetProperty(ref _isStoreNameAvailalbe, value); }
        public bool HasUidKey { get; set; }

        public ICustomerProvider CustomerProvider { get; }
        public string SearchPlaceholder { get; set; }
        public string SearchValue
        {
            get => _searchValue;
            set
            {
                // Going from null to empty or back counts as no change, so no refilter runs; any
                // other value is stored and filtered.
                if (string.IsNullOrEmpty(_searchValue) && string.IsNullOrEmpty(value))
                {
                    return;
                }

                SetProperty(ref _searchValue, value);
                FilterStores(value);
            }
        }

        public virtual bool IsLoading { get => _isLoading; private set => SetProperty(ref _isLoading, value); }

        public ICommand ClearFilterParameterCommand { get; }
        public ICommand SelectStoreCommand { get; }
        public List<string> StoreSelectionModes { get; }
        public string SelectedMode { get => _selectedMode; set => SetProperty(ref _selectedMode, value); }

        public StorePickerViewModel(
            IStoreUpdateService storeUpdateService,
            ISettingsUpdateService settingsUpdateService,
            IMapper mapper,
            ICustomerProvider customerProvider,
            IEssentials essentials)
        {
            _storeUpdateService = storeUpdateService;
            _settingsUpdateService = settingsUpdateService;
            _mapper = mapper;
            _essentials = essentials;
            SearchPlaceholder = AppResources.StoreSearch;
            IsStoreNameAvailable = _settingsUpdateService.Settings.IsStoreNameAvailable;
            CustomerProvider = customerProvider;

            ClearFilterParameterCommand = new Command(() =>
            {
                SearchValue = string.Empty;
            });
            SelectStoreCommand = new Command((x) =>
            {
                // Only StoreInfoViewModel parameters raise OnSelected; anything else is ignored.
                if (x is StoreInfoViewModel store)
                {
                    OnSelected.Invoke(this, new StoreSelectedArgs
                    {
                        Selected = store
                    });
                }
            });

            _selectedMode = AppResources.Map;
            StoreSelectionModes = new List<string>
            {
                AppResources.Map,
                AppResources.List
            };
        }

        /// <summary>
        /// With HasUidKey set, only stores with a non-empty Uid qualify; otherwise every store
        /// does. Local stores are used when at least one qualifies; otherwise the remote list is
        /// fetched and filtered the same way. For example, with HasUidKey true and five local
        /// stores without a Uid, the local list filters to empty and the remote call runs.
        /// </summary>
        private async Task<IEnumerable<StoreInfoViewModel>> GetStoresAsync()
        {
            Func<StoreViewModel, bool> FullStoresFunc = x => true;
            Func<StoreViewModel, bool> uidStoresFunc = FullStoresFunc;

            if (HasUidKey)
            {
                uidStoresFunc = x => !string.IsNullOrEmpty(x.Uid);
            }

            IEnumerable<StoreViewModel> remoteStores = null;
            var localStores = await _storeUpdateService.GetAllStoresLocallyAsync();
            var availableStores = (localStores as List<StoreViewModel> ?? localStores.ToList()).Where(uidStoresFunc).ToList();

            if (!availableStores.Any())
            {
                // IsLoading is raised only when a remote call is needed; InitiallyUpdateAsync
                // clears it after this method returns.
                IsLoading = true;

                // defaultResult gives an empty sequence as the fallback value, which leads to the
                // empty return below.
                remoteStores = await CommonFuncExtentions.WithTryAsync(
                    async () => await _storeUpdateService.GetAllStoresRemotelyAsync(),
                    default,
                    default,
                    defaultResult: Enumerable.Empty<StoreViewModel>());

                remoteStores = remoteStores as List<StoreViewModel> ?? remoteStores.ToList();

                if (!remoteStores.Any())
                {
                    return Enumerable.Empty<StoreInfoViewModel>();
                }

                var remoteCustomerStores = remoteStores.Where(uidStoresFunc).ToList();

                if (!remoteCustomerStores.Any())
                {
                    return Enumerable.Empty<StoreInfoViewModel>();
                }

                return _mapper.Map<IEnumerable<StoreInfoViewModel>>(remoteCustomerStores);
            }

            return _mapper.Map<IEnumerable<StoreInfoViewModel>>(availableStores);
        }

        protected virtual Task OnStoreSelectedAsync() => Task.CompletedTask;
        private async void FilterStores(string searchValue)
        {
            var hasNoSearchValue = string.IsNullOrEmpty(searchValue);

            // Requires Stores and FilteredStores to be assigned, as done in InitiallyUpdateAsync.
            // An empty search while FilteredStores already holds as many items as _stores is taken
            // as already showing every store.
            if (FilteredStores.Count == _stores.Count && hasNoSearchValue)
            {
                return;
            }

            if (hasNoSearchValue)
            {
                // Clearing the search restores _stores in its original order, unsorted.
                await UpdateFilteredStoresAsync(_stores).ConfigureAwait(false);

                return;
            }

            // Runs off the UI thread. Only the search term is lower-cased and Contains is ordinal,
            // so a match depends on the case of each store's ToString() output; matches are sorted
            // by Name.
            var filteredStores = await Task.Run(() => _stores
                .Where(x => x.ToString().Contains(searchValue.ToLower()))
                .OrderBy(x => x.Name)
                .ToList());

            await UpdateFilteredStoresAsync(filteredStores).ConfigureAwait(false);
        }

        private Task UpdateFilteredStoresAsync(IEnumerable<StoreInfoViewModel> newStores)
        {
            FilteredStores.ForEach(x => { });
            // A List argument is kept as the same instance; other sequences are copied into a new
            // list.
            FilteredStores = newStores as List<StoreInfoViewModel> ?? newStores.ToList();

            return Task.Run(() =>
            {
                FilteredStores.ForEach(x => { });
            });
        }

        private async Task DefineNearestStoreAsync(CancellationToken cancellationToken)
        {
            // Waits until Stores has been assigned at least once, so distances are measured on a
            // loaded list.
            var hasStores = await _storeUpdatingTaskCompletionSource.Task;

            if (!hasStores || cancellationToken.IsCancellationRequested)
            {
                return;
            }

            var location = await _essentials.GetLastKnownLocationAsync();

            if (location is null)
            {
                return;
            }

            // Aggregate starts from a StoreDistance with no Distance, so the first store is always
            // taken, and later stores replace it only when strictly closer. With distances of 3.2,
            // 1.5 and 1.5 km, the second store wins. CoordX is passed as latitude and CoordY as
            // longitude. If _stores is empty, Nearest stays null.
            var nearestStore = await Task.Run(() => _stores.Aggregate(new StoreDistance(), (nearest, x) =>
            {
                var distance = Location.CalculateDistance(new Location((double)x.CoordX.Value, (double)x.CoordY.Value), location, DistanceUnits.Kilometers);

                if (!nearest.Distance.HasValue || distance < nearest.Distance)
                {
                    nearest.Nearest = x;
                    nearest.Distance = distance;
                }

                return nearest;
            }).Nearest);

            // Cancellation is checked again after the computation, so a cancelled caller gets no
            // OnSelected event even if the search finished.
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            OnSelected.Invoke(this, new StoreSelectedArgs()
            {
                Selected = nearestStore
            });
        }

        public virtual async Task InitiallyUpdateAsync(CancellationToken cancellationToken)
        {
            var stores = await GetStoresAsync();
            IsLoading = false;

            // FilteredStores is assigned first, then Stores receives the same list instance, which
            // releases DefineNearestStoreAsync.
            Stores = FilteredStores = stores as List<StoreInfoViewModel> ?? stores.ToList();

            var status = await _essentials.CheckStatusAsync<Permissions.LocationWhenInUse>();

            if (status.Equals(PermissionStatus.Granted))
            {
                await DefineNearestStoreAsync(cancellationToken).ConfigureAwait(false);
                return;
            }

            // On Android, permission is requested whenever it is not granted; on iOS, only while
            // the status is Unknown, so a denied iOS permission is not asked for again here.
            if (Device.RuntimePlatform.Equals(Device.Android) || (Device.RuntimePlatform.Equals(Device.iOS) && status.Equals(PermissionStatus.Unknown)))
            {
                status = await _essentials.RequestAsync<Permissions.LocationWhenInUse>();

                if (status.Equals(PermissionStatus.Granted))
                {
                    await DefineNearestStoreAsync(cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Accumulator for the nearest-store Aggregate; Distance stays null until the first store
        /// is measured.
        /// </summary>
        private class StoreDistance
        {
            public StoreInfoViewModel Nearest { get; set; }
            public double? Distance { get; set; }
        }
    }
}
