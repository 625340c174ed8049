/*
 * The map currently attached is kept in _map. UpdatePins rebuilds all pins whenever Stores is
 * replaced, when the behavior is attached, and when either favourite command runs. The command
 * properties are filled in the constructor, so a binding can carry them to the view model. Their
 * handlers act on whatever map is attached at the time they run. OnStoreRequested is the single
 * virtual point where a pin's request leaves the behavior, and subclasses change only that step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels.Stores;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Loyalty.Mobile.Views.Behaviors
{
    /// <summary>
    /// Puts a pin on the map for every store of Stores that has coordinates (CoordX is the
    /// latitude). A request from a pin's info window executes DisplayStorePropertiesCommand with
    /// its store. The commands it supplies (bound one way to the source) open a store's info
    /// window, refresh the favourite marks, toggle showing only the favourite stores and show the
    /// user.
    /// </summary>
    public class MapBehavior : Behavior<CustomXamarinMap>
    {
        /// <summary>
        /// Only assigning a new collection triggers a rebuild; in-place edits show on the map only
        /// after another rebuild, such as ChangeStoreFavoriteStatusCommand.
        /// </summary>
        public static readonly BindableProperty StoresProperty = BindableProperty.Create(
            nameof(Stores), typeof(IEnumerable<StoreInfoViewModel>), typeof(MapBehavior), null,
            propertyChanged: (bindable, oldValue, newValue) => ((MapBehavior)bindable).UpdatePins());
        public static readonly BindableProperty DisplayStorePropertiesCommandProperty = BindableProperty.Create(
            nameof(DisplayStorePropertiesCommand), typeof(ICommand), typeof(MapBehavior));
        public static readonly BindableProperty DisplayStoreOnMapCommandProperty = BindableProperty.Create(
            nameof(DisplayStoreOnMapCommand), typeof(ICommand), typeof(MapBehavior));
        public static readonly BindableProperty ChangeStoreFavoriteStatusCommandProperty = BindableProperty.Create(
            nameof(ChangeStoreFavoriteStatusCommand), typeof(ICommand), typeof(MapBehavior));
        public static readonly BindableProperty ShowOnlyFavoriteStoresCommandProperty = BindableProperty.Create(
            nameof(ShowOnlyFavoriteStoresCommand), typeof(ICommand), typeof(MapBehavior));
        public static readonly BindableProperty DisplayUserOnMapCommandProperty = BindableProperty.Create(
            nameof(DisplayUserOnMapCommand), typeof(ICommand), typeof(MapBehavior));

        /// <summary>
        /// Null before attach and after detach. Pin building and the display commands then do
        /// nothing, while the favourites toggle still flips _onlyFavorites.
        /// </summary>
        private CustomXamarinMap _map;
        /// <summary>
        /// Starts false, so every store with both coordinates gets a pin until the toggle runs.
        /// </summary>
        private bool _onlyFavorites;

        public IEnumerable<StoreInfoViewModel> Stores { get => (IEnumerable<StoreInfoViewModel>)GetValue(StoresProperty); set => SetValue(StoresProperty, value); }
        public ICommand DisplayStorePropertiesCommand { get => (ICommand)GetValue(DisplayStorePropertiesCommandProperty); set => SetValue(DisplayStorePropertiesCommandProperty, value); }
        public ICommand DisplayStoreOnMapCommand { get => (ICommand)GetValue(DisplayStoreOnMapCommandProperty); set => SetValue(DisplayStoreOnMapCommandProperty, value); }
        public ICommand ChangeStoreFavoriteStatusCommand { get => (ICommand)GetValue(ChangeStoreFavoriteStatusCommandProperty); set => SetValue(ChangeStoreFavoriteStatusCommandProperty, value); }
        public ICommand ShowOnlyFavoriteStoresCommand { get => (ICommand)GetValue(ShowOnlyFavoriteStoresCommandProperty); set => SetValue(ShowOnlyFavoriteStoresCommandProperty, value); }
        public ICommand DisplayUserOnMapCommand { get => (ICommand)GetValue(DisplayUserOnMapCommandProperty); set => SetValue(DisplayUserOnMapCommandProperty, value); }

        public MapBehavior()
        {
            // The pin is matched by reference to the store view model passed in. A store without
            // coordinates, or one filtered out, has no pin, and nothing opens.
            DisplayStoreOnMapCommand = new Command(x =>
            {
                var pin = _map?.Pins.OfType<CustomMapPin>().FirstOrDefault(p => p.BindingContext == x);
                if (pin != null)
                    _map.RaiseInfoWindowOpenRequest(pin.Position);
            });
            // Rebuilds every pin so IsFavorite and the favourites filter reflect the current store
            // values; any command parameter is ignored.
            ChangeStoreFavoriteStatusCommand = new Command(UpdatePins);
            ShowOnlyFavoriteStoresCommand = new Command(() =>
            {
                _onlyFavorites = !_onlyFavorites;
                UpdatePins();
            });
            DisplayUserOnMapCommand = new Command(() =>
            {
                if (_map != null)
                    _map.IsShowingUser = true;
            });
        }

        protected override void OnAttachedTo(CustomXamarinMap bindable)
        {
            base.OnAttachedTo(bindable);
            _map = bindable;
            UpdatePins();
        }

        protected override void OnDetachingFrom(CustomXamarinMap bindable)
        {
            // Clears all pins of the map, not only those this behavior added.
            bindable.Pins.Clear();
            _map = null;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// A pin's info window asks for its store.
        /// </summary>
        protected virtual void OnStoreRequested(StoreInfoViewModel store)
        {
            // CanExecute is not consulted, and a null command ignores the request.
            DisplayStorePropertiesCommand?.Execute(store);
        }

        private void UpdatePins()
        {
            if (_map == null)
                return;

            // A full rebuild: old pins and their handlers are dropped and new ones created.
            _map.Pins.Clear();
            var stores = (Stores ?? Enumerable.Empty<StoreInfoViewModel>())
                .Where(x => x.CoordX.HasValue && x.CoordY.HasValue && (!_onlyFavorites || x.IsFavorite));
            foreach (var store in stores)
            {
                // Mode is copied into a new NamedProperty, or left null when the store has none.
                var pin = new CustomMapPin
                {
                    BindingContext = store,
                    Label = store.Name,
                    Address = store.Address,
                    Position = new Position((double)store.CoordX.Value, (double)store.CoordY.Value),
                    IsFavorite = store.IsFavorite,
                    Mode = store.Mode == null ? null : new NamedProperty { Name = store.Mode.Name, Value = store.Mode.Value }
                };
                // The lambda captures this iteration's store, so each pin reports its own store.
                pin.OnShowRouteRequested += (sender, e) => OnStoreRequested(store);
                _map.Pins.Add(pin);
            }
        }
    }
}
