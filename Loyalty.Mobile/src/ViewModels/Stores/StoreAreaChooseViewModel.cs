/*
 * Loads the list of areas and keeps one area selected, preferring the previous choice (matched by
 * Id) or else the domestic area. When offline it fills the list from the local store, subscribes
 * to connectivity changes once, and stores the remote load as the action to run on reconnect. When
 * online it loads remotely straight away. The selection and data-lack events it raises are what
 * StoreLocalityChooseViewModel listens to.
 */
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
    public class StoreAreaChooseViewModel : BaseChooseItemViewModel<AreaItemViewModel>
    {
        private AreaUpdateService _areaUpdateService;
        /// <summary>
        /// Set to true after an offline load and never cleared here; it stops the data-lack event
        /// on an empty selection and feeds SameLocationUpdate.
        /// </summary>
        private bool _hasUpdatedLocally;

        public StoreLocalityChooseViewModel ChooseLocalityViewModel { get; set; }

        public StoreAreaChooseViewModel(ILoyaltyCredentialsProvider loyaltyConnectionProvider, AreaUpdateService areaUpdateService) : base(loyaltyConnectionProvider)
        {
            _areaUpdateService = areaUpdateService;
            Title = Resources.AppResources.Region;
        }

        /// <summary>
        /// Disconnects are ignored. On reconnect the base handling runs, then the deferred remote
        /// load stored by UpdateAsync.
        /// </summary>
        protected override void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (!e.IsConnected) return;

            base.Connectivity_ConnectivityChanged(sender, e);
            _onConnectedDelayFunc?.Invoke();
        }

        protected override void SelectCommandHandler(object parameter)
        {
            // The "not specified" entry resets the selection to the domestic area instead of
            // clearing it; nothing happens when nothing is selected.
            if (parameter is NotSpecifiedAreaItemViewModel)
            {
                if (SelectedItem != null)
                {
                    var currentSelectedItem = SelectedItem;
                    SetSelectedItemImplicitly(ItemCollection.FirstOrDefault(x => x.IsDomestic), true);

                    if (currentSelectedItem == null && SelectedItem == null) RaiseDataLackEvent();
                }

                return;
            }

            if (!(parameter is AreaItemViewModel viewModel)) return;

            SelectedItem = viewModel;
        }

        /// <summary>
        /// Returns false when the domestic area is already selected. Otherwise it reports whether
        /// the selection object changed.
        /// </summary>
        public override Task<bool> SetDomesticSelectedItemAsync()
        {
            if (SelectedItem != null && SelectedItem.IsDomestic) return Task.FromResult(false);

            var domesticViewModel = ItemCollection?.FirstOrDefault(x => x.IsDomestic);

            // With no domestic area in the list (or no list), the selection is cleared.
            if(domesticViewModel == null)
            {
                var selectedItem = SelectedItem;
                SetSelectedItemImplicitly(null, true);
                if (SelectedItem != null && selectedItem != null && selectedItem != SelectedItem) RaiseDataLackEvent();

                return Task.FromResult(selectedItem != SelectedItem);
            }
                
            // Marks the coming selection as initialization; GetSelectedPositionChangedEventArgs
            // copies this flag into the event.
            _isInitialization = true;
            SetSelectedItemImplicitly(domesticViewModel, true);
            return Task.FromResult(true);
        }

        protected override SelectedPositionChangedEventArgs GetSelectedPositionChangedEventArgs(PositionItemViewModel position, bool sameLocationUpdate)
        {
            // Read before the base call so the event carries the value present on entry.
            var isInitialization = _isInitialization;
            var eventsArgs = base.GetSelectedPositionChangedEventArgs(position, sameLocationUpdate);

            eventsArgs.SelectedItem = position;
            eventsArgs.IsInitialization = isInitialization;
            // Set from whether the new selection is the last deselected item; the
            // sameLocationUpdate argument is not used here.
            eventsArgs.SameLocatioUpdate = _deselectedItem == SelectedItem;

            return eventsArgs;
        }

        protected override LocationDataLackArgs GetLocationDataLackArgs()
        {
            return new LocationDataLackArgs 
            { 
                SameLocationUpdate = _hasUpdatedLocally && _deselectedItem == SelectedItem
            };
        }

        public async Task UpdateAsync()
        {
            // Offline path: an empty or null local result raises data-lack instead of filling the
            // list.
            if (!_connectivity.IsConnected)
            {
                var viewModels = await _areaUpdateService.GetLocally();

                if (viewModels != null && viewModels.Any())
                {
                    await Task.Delay(200);
                    UpdateItemCollection(viewModels);
                }
                else
                {
                    RaiseDataLackEvent();
                }

                // Subscribes at most once; the flag is shared with the base class.
                if (!_isConnectivityChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnectivityChangedSubscribed = true;
                }

                // Even after a local load succeeds, the remote load is kept for the next
                // reconnect.
                _onConnectedDelayFunc = _updateAsync;

                _hasUpdatedLocally = true;
                return;
            }

            await _updateAsync().ConfigureAwait(false);
        }

        private async Task _updateAsync()
        {
            var viewModels = await _areaUpdateService.GetRemotelyAsync();
            UpdateItemCollection(viewModels);
        }

        private void UpdateItemCollection(IEnumerable<AreaItemViewModel> viewModels)
        {
            // Reuses the list if the service already returned one, otherwise materialises it once.
            var viewModelList = viewModels as List<AreaItemViewModel> ?? viewModels.ToList();

            ItemCollection = viewModelList;
            TrySetAvailable();

            if (viewModelList.Any())
            {
                // Keeps the selection by Id. If that Id is missing from the new list, the
                // selection becomes null. The second argument is false only when the kept Id is
                // the domestic one. Example: selected 5, domestic 1 gives true; selected 1 gives
                // false.
                if (SelectedItem != null)
                {
                    var selectedItemId = SelectedItem.Id;
                    var domesticViewModel = viewModelList.FirstOrDefault(x => x.IsDomestic);
                    var viewModel = viewModelList.FirstOrDefault(x => x.Id == selectedItemId);

                    SetSelectedItemImplicitly(viewModel, SelectedItem.Id != domesticViewModel?.Id);
                }
                else
                {
                    SetSelectedItemImplicitly(viewModelList.FirstOrDefault(x => x.IsDomestic), true);
                }
            }

            // Same as SelectedItem != null || _hasUpdatedLocally. Data-lack is raised only when
            // nothing is selected and no local load has happened.
            if (SelectedItem != null || (SelectedItem == null && _hasUpdatedLocally)) return;
            RaiseDataLackEvent();
        }
    }
}
