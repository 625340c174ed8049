/*
 * Keeps the locality list in step with the area chosen in a StoreAreaChooseViewModel, whose
 * DataLack and SelectedItemChanged events it subscribes to. Each area change reloads localities
 * for that area's Id, or empties the list when no area is selected. When connected, it loads
 * remotely and puts a "not specified" entry first. When offline, it loads locally and defers the
 * remote load until connectivity returns. A TaskCompletionSource created per area change lets
 * SetDomesticSelectedItemAsync wait for a running reload before resetting to the domestic area and
 * locality.
 */
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Plugin.Connectivity.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelectedPositionChangedEventArgs = Loyalty.Mobile.ViewModels.Args.SelectedPositionChangedEventArgs;

namespace Loyalty.Mobile.ViewModels.Stores
{
    public class StoreLocalityChooseViewModel : BaseChooseItemViewModel<LocalityItemViewModel>
    {
        /// <summary>
        /// Replaced on every area change and completed in finally, so waiters resume even when the
        /// reload fails.
        /// </summary>
        private TaskCompletionSource<bool> _selectedItemResetTask;
        private StoreAreaChooseViewModel _chooseAreaViewModel;
        private LocalityUpdateService _localityUpdateService;
        private bool _sameAreaUpdate;

        public StoreLocalityChooseViewModel(ILoyaltyCredentialsProvider loyaltyConnectionProvider, LocalityUpdateService localityUpdateService, StoreAreaChooseViewModel chooseAreaViewModel) : base(loyaltyConnectionProvider)
        {
            _localityUpdateService = localityUpdateService;
            _chooseAreaViewModel = chooseAreaViewModel;

            _chooseAreaViewModel.DataLack += ChooseAreaViewModel_DataLack;
            _chooseAreaViewModel.SelectedItemChanged += ChooseAreaViewModel_SelectedItemChanged;

            Title = AppResources.Locality;
        }

        private void ChooseAreaViewModel_DataLack(object sender, EventArgs e)
        {
            // Only LocationDataLackArgs are forwarded. The area's missing data becomes a locality
            // selection-change carrying the same-location flag.
            if (!(e is LocationDataLackArgs args)) return;

            RaiseSelectedItemChanged(args.SameLocationUpdate);
        }

        /// <summary>
        /// async void because it is an event handler. Exceptions are caught so they cannot escape
        /// to the event source.
        /// </summary>
        private async void ChooseAreaViewModel_SelectedItemChanged(object sender, SelectedPositionChangedEventArgs e)
        {
            var resetTask = new TaskCompletionSource<bool>();
            _selectedItemResetTask = resetTask;
            _sameAreaUpdate = e.SameLocatioUpdate;

            try
            {
                if (e.SelectedItem != null)
                {
                    await UpdateAsync(() => e.SelectedItem.Id, e.IsInitialization, e.SameLocatioUpdate).ConfigureAwait(false);

                    // After a reload, the area view model's title gets the area name and this
                    // model's title goes back to "not indicated".
                    _chooseAreaViewModel.SelectedLocalityTitle = e.SelectedItem.Name;
                    UpdateSelectedLocalityTitle(AppResources.NotIndicated);
                }
                else
                {
                    ItemCollection = Enumerable.Empty<LocalityItemViewModel>();
                    var selectedItem = SelectedItem;
                    SetSelectedItemImplicitly(null, true);

                    // Raises the change itself when the selection was empty both before and after
                    // clearing.
                    if (selectedItem == null && SelectedItem == null)
                    {
                        RaiseSelectedItemChanged(e.SameLocatioUpdate);
                    }
                    
                    TrySetAvailable();
                }
            }
            catch (Exception)
            {
                // A failed load leaves the list as it is; the handler must not throw from async void.
            }
            finally
            {
                resetTask.TrySetResult(true);
            }
        }

        /// <summary>
        /// The area Id is read through the delegate each time a load runs, so the deferred remote
        /// load uses e.SelectedItem.Id at reconnect time.
        /// </summary>
        private async Task UpdateAsync(Func<long> getAreaIdFunc, bool isInitialization, bool sameAreaUpdate)
        {
            IsAvailable = false;

            async Task updateSecond()
            {
                var remoteViewModels = await _localityUpdateService.GetRemotlyAsync<LocalityItemViewModel>(getAreaIdFunc());
                var viewModelList = remoteViewModels.ToList();
                // Index 0 makes "not specified" the first entry. The local path does not add it.
                viewModelList.Insert(0, new NotSpecifiedLocalityItemViewModel());

                UpdateItemCollection(viewModelList, isInitialization, sameAreaUpdate);
            }

            if (_connectivity.IsConnected)
            {
                await updateSecond().ConfigureAwait(false);
                return;
            }

            var viewModels = await _localityUpdateService.GetLocally(getAreaIdFunc());

            // The list is filled only when local data exists. The 200 ms waits come before and
            // after the fill.
            if (viewModels != null && viewModels.Any())
            {
                await Task.Delay(200);
                UpdateItemCollection(viewModels, isInitialization, sameAreaUpdate);

                await Task.Delay(200);
            }

            // Subscribes at most once; the flag is shared with the base class and
            // SelectedItemExplicitlyChanged.
            if (!_isConnectivityChangedSubscribed)
            {
                if (!_isConnectivityChangedSubscribed)
                {
                    _isConnectivityChangedSubscribed = true;
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                }
            }

            // Stored even after a local load, so a reconnect always replaces the list with remote
            // data.
            _onConnectedDelayFunc = updateSecond;
        }

        private void UpdateItemCollection(IEnumerable<LocalityItemViewModel> viewModels, bool isInitialization, bool sameAreaUpdate)
        {
            var viewModelList = viewModels as List<LocalityItemViewModel> ?? viewModels.ToList();

            ItemCollection = viewModelList;
            TrySetAvailable();
            
            // On initialization the domestic locality is chosen. If that leaves the same selection
            // object, the change event is raised here directly.
            if (isInitialization)
            {
                var selectedItem = SelectedItem;
                SetSelectedItemImplicitly(viewModelList.FirstOrDefault(x => x.IsDomestic), true);

                if (isInitialization && selectedItem == SelectedItem)
                {
                    RaiseSelectedItemChanged(_deselectedItem == SelectedItem);
                }
            }
            else
            {
                // Otherwise the current selection is kept by Id; a missing Id gives null. With
                // nothing selected, the domestic locality is tried, and a still-empty selection
                // raises a change.
                if(SelectedItem != null)
                {
                    var selectedItemId = SelectedItem.Id;
                    SetSelectedItemImplicitly(viewModelList.FirstOrDefault(x => x.Id == selectedItemId), true);
                }
                else
                {
                    SetSelectedItemImplicitly(viewModelList.FirstOrDefault(x => x.IsDomestic), true);

                    if (SelectedItem == null)
                    {
                        RaiseSelectedItemChanged(sameAreaUpdate && _deselectedItem == SelectedItem);
                    }
                }
            }
        }
        protected override void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Reconnect runs the base handling, then the deferred remote load from UpdateAsync.
            if (!e.IsConnected) return;

            base.Connectivity_ConnectivityChanged(sender, e);
            _onConnectedDelayFunc?.Invoke();
        }

        protected override SelectedPositionChangedEventArgs GetSelectedPositionChangedEventArgs(PositionItemViewModel position, bool sameLocationUpdate)
        {
            var eventsArgs = base.GetSelectedPositionChangedEventArgs(position, sameLocationUpdate);

            eventsArgs.SelectedItem = position;
            // Also carries the area's current selection. SameLocatioUpdate needs both the argument
            // and a selection equal to the deselected item.
            eventsArgs.SelectedDependencyItem = _chooseAreaViewModel.SelectedItem;
            eventsArgs.IsInitialization = _isInitialization;
            eventsArgs.SameLocatioUpdate = sameLocationUpdate && _deselectedItem == SelectedItem;

            return eventsArgs;
        }

        protected override void SelectedItemExplicitlyChanged()
        {
            // Subscribes only while connected, and only once.
            if (_connectivity.IsConnected && !_isConnectivityChangedSubscribed)
            {
                _isConnectivityChangedSubscribed = true;
                _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            }
        }

        protected override void SelectCommandHandler(object parameter)
        {
            // "Not specified" clears the locality selection, unlike the area model, which resets
            // to domestic.
            if (parameter is NotSpecifiedLocalityItemViewModel)
            {
                if (SelectedItem != null) SetSelectedItemImplicitly(null, true);
                return;
            }

            if (!(parameter is LocalityItemViewModel viewModel)) return;

            // The title is set before SelectedItem so it is current when the selection changes.
            UpdateSelectedLocalityTitle(viewModel.Name);
            SelectedItem = viewModel;
        }

        public void UpdateSelectedLocalityTitle(string localityTitle)
        {
            SelectedLocalityTitle = localityTitle;
        }

        public override async Task<bool> SetDomesticSelectedItemAsync()
        {
            if(_selectedItemResetTask != null)
            {
                // Waits only while the last area-change reload is still running.
                if (!_selectedItemResetTask.Task.Status.Equals(TaskStatus.RanToCompletion)) await _selectedItemResetTask.Task;
            }

            // A true result from the area model is returned straight away. The locality reset
            // below runs only when the area did not change.
            if(!await _chooseAreaViewModel.SetDomesticSelectedItemAsync())
            {
                if (SelectedItem != null && SelectedItem.IsDomestic) return false;

                // Takes the name of the selection as it is before the domestic switch.
                UpdateSelectedLocalityTitle(SelectedItem?.Name);

                _isInitialization = true;
                var selectedItem = SelectedItem;
                SetSelectedItemImplicitly(ItemCollection?.FirstOrDefault(x => x.IsDomestic), true);

                // True when the selection object changed. Example: with no domestic locality in
                // the list, a previous selection becomes null, so true.
                return selectedItem != SelectedItem;
            }

            return true;
        }
    }
}
