/*
 * Abstract base for a view model that lets the user pick one position item from a collection shown
 * in a picker. The selected item is set either directly through SelectedItem or by derived code
 * through SetSelectedItemImplicitly; both routes go through SetSelectedItem, which remembers the
 * previous choice in _deselectedItem. That remembered choice is what UndoSelectedItem restores and
 * what the event args compare against. Derived classes supply the items, the select command
 * handler and the domestic-item choice, and override the hooks for event args and explicit
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Xamarin.Forms;
using SelectedPositionChangedEventArgs = Loyalty.Mobile.ViewModels.Args.SelectedPositionChangedEventArgs;

namespace Loyalty.Mobile.ViewModels.Stores
{
    public abstract class BaseChooseItemViewModel<T> : StoreFilterViewModel, IPositionStoreFilterItem
        where T : PositionItemViewModel
    {
        protected ILoyaltyCredentialsProvider _loyaltyConnectionProvider;
        protected IConnectivity _connectivity = CrossConnectivity.Current;
        protected bool _isInitialization = true;
        /// <summary>
        /// Starts false by C# default, so setting SelectedItem raises no SelectedItemChanged until
        /// SetSelectedItemImplicitly or UndoSelectedItem has run and left it true.
        /// </summary>
        protected bool _shouldRaiseSelectedItemChangedEvent;
        /// <summary>
        /// The selection before the latest change, which UndoSelectedItem puts back.
        /// </summary>
        protected T _deselectedItem;
        protected bool _isConnectivityChangedSubscribed;
        private bool _isSelectedItemChangingImplicitly;
        protected Func<Task> _onConnectedDelayFunc;
        private bool _isPickerVisible;
        private IEnumerable<T> _itemCollection;
        private T _selectedItem;

        public bool IsPickerVisible
        {
            get => _isPickerVisible;
            set
            {
                if (_isPickerVisible == value)
                    return;

                SetProperty(ref _isPickerVisible, value);
            }
        }

        public IEnumerable<T> ItemCollection
        {
            get => _itemCollection;
            protected set => SetProperty(ref _itemCollection, value);
        }

        public T SelectedItem
        {
            get => _selectedItem;
            set => SetSelectedItem(value);
        }

        public long? DomesticItemId
        {
            get
            {
                // Takes the first item flagged domestic, so with several such items the earliest
                // wins; with none, the property returns null.
                var domesticItem = ItemCollection.FirstOrDefault(x => x.IsDomestic) as PositionItemViewModel;

                return domesticItem?.Id;
            }
        }

        public bool SelectOnReturn => false;

        public event EventHandler<SelectedPositionChangedEventArgs> SelectedItemChanged;
        public event EventHandler<LocationDataLackArgs> DataLack;
        public ICommand SelectCommand { get; }

        public BaseChooseItemViewModel(
            ILoyaltyCredentialsProvider loyaltyConnectionProvider)
        {
            _loyaltyConnectionProvider = loyaltyConnectionProvider;
            SelectCommand = new Command(SelectCommandHandler);
        }

        protected abstract void SelectCommandHandler(object parameter);
        public abstract Task<bool> SetDomesticSelectedItemAsync();

        protected virtual SelectedPositionChangedEventArgs GetSelectedPositionChangedEventArgs(PositionItemViewModel position, bool sameLocationUpdate)
        {
            // Building change args marks the end of initialization, so derived overrides that skip
            // this base call leave _isInitialization true.
            _isInitialization = false;

            return new SelectedPositionChangedEventArgs();
        }

        protected void TrySetAvailable()
        {
            // Items with Id 0 or below do not count, so a collection holding only such entries
            // leaves the filter unavailable.
            IsAvailable = ItemCollection != null && ItemCollection.Any(x => x.Id > 0);
        }

        protected void RaiseSelectedItemChanged(bool sameLocationUpdate)
            => SelectedItemChanged?.Invoke(this, GetSelectedPositionChangedEventArgs(SelectedItem, sameLocationUpdate));

        protected virtual void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // The handler removes itself on the first connectivity change, so each subscription
            // reacts once and derived code must subscribe again to hear the next change.
            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _isConnectivityChangedSubscribed = false;
        }

        private void SetSelectedItem(T value)
        {
            // Reassigning the same reference is a no-op, so it neither overwrites _deselectedItem
            // nor raises any event.
            if (_selectedItem == value)
                return;

            _deselectedItem = _selectedItem;
            SetProperty(ref _selectedItem, value);
            if (_shouldRaiseSelectedItemChangedEvent)
                SelectedItemChanged?.Invoke(
                    this,
                    GetSelectedPositionChangedEventArgs((PositionItemViewModel)value, _deselectedItem == SelectedItem));

            // Only direct assignments, including UndoSelectedItem, reach the
            // SelectedItemExplicitlyChanged hook.
            if (!_isSelectedItemChangingImplicitly)
                SelectedItemExplicitlyChanged();
        }

        protected void SetSelectedItemImplicitly(T value, bool shouldRaiseSelectedItemChangedEvent)
        {
            _isSelectedItemChangingImplicitly = true;
            _shouldRaiseSelectedItemChangedEvent = shouldRaiseSelectedItemChangedEvent;
            SetSelectedItem(value);
            // Both flags are put back to their defaults afterwards, so the next direct assignment
            // raises SelectedItemChanged even if this call suppressed it.
            _shouldRaiseSelectedItemChangedEvent = true;
            _isSelectedItemChangingImplicitly = false;
        }

        protected virtual void SelectedItemExplicitlyChanged()
        {
        }

        protected void RaiseDataLackEvent()
            => DataLack?.Invoke(this, GetLocationDataLackArgs());

        protected virtual LocationDataLackArgs GetLocationDataLackArgs()
        {
            return new LocationDataLackArgs
            {
                SameLocationUpdate = _deselectedItem == SelectedItem
            };
        }
        
        public void SetVisible(bool isVisible)
            => IsPickerVisible = isVisible;

        public void RevertIsVisible()
            => IsPickerVisible = !IsPickerVisible;

        public void UndoSelectedItem()
        {
            // The change event is suppressed during the restore. SetSelectedItem then records the
            // undone item as the new _deselectedItem, so a second undo switches back to it.
            _shouldRaiseSelectedItemChangedEvent = false;
            SelectedItem = _deselectedItem;
            _shouldRaiseSelectedItemChangedEvent = true;
        }
    }
}
