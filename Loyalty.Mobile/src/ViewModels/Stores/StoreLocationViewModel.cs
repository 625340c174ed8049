/*
 * Handles the stores map tab: it checks and requests location-when-in-use permission and, once it
 * is granted, can center the map on the user's last known position. DisplayUserOnMapCommand and
 * DisplayStoreOnMapCommand are assigned from outside. IsLocationEnabled reports the outcome, and
 * on Android it is null while a check runs. The check runs automatically on the first OnSelected
 * call and again each time RequestLocationPermissionsCommand executes.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Views.Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Stores
{
    public class StoreLocationViewModel : Abstract.BindableBaseViewModel, Abstract.IChapter
    {
        protected IViewNavigation _viewNavigation;

        /// <summary>
        /// Its Task completes once DisplayStoreOnMapCommand has been assigned.
        /// </summary>
        private readonly TaskCompletionSource<bool>
            _displayStoreOnMapCommandInitSource = new TaskCompletionSource<bool>();

        private bool _isFirstlyDisplayed = true;
        private readonly IDeviceService _deviceService = DependencyService.Get<IDeviceService>();

        private ICommand _displayStoreOnMapCommand;

        private bool? _isLocationEnabled;

        public StoreLocationViewModel(IViewNavigation viewNavigation)
        {
            _viewNavigation = viewNavigation;

            Title = AppResources.Map;

            RequestLocationPermissionsCommand = new Command(
                async _ => await RequestLocationPermissionsCommandHandlerAsync(false).ConfigureAwait(false));
        }

        public StoreViewModel SelectedStoreViewModel { get; set; }

        public ICommand CommonStoreViewCommand { get; set; }

        public ICommand DisplayStoreOnMapCommand
        {
            get => _displayStoreOnMapCommand;
            set
            {
                _displayStoreOnMapCommand = value;
                // TrySetResult makes later assignments harmless; the source stays completed with
                // true.
                _displayStoreOnMapCommandInitSource.TrySetResult(true);
            }
        }

        public ICommand RequestLocationPermissionsCommand { get; set; }

        public bool? IsLocationEnabled
        {
            get => _isLocationEnabled;
            set => SetProperty(ref _isLocationEnabled, value);
        }

        public ICommand DisplayUserOnMapCommand { get; set; }

        public string Title { get; }

        public void OnSelected()
        {
            // Only the first selection triggers the automatic check; later checks come from
            // RequestLocationPermissionsCommand.
            if (!_isFirstlyDisplayed) return;

            _isFirstlyDisplayed = false;
            // Passing true makes the check stop after setting IsLocationEnabled, so the first
            // display never moves the map to the user.
            RequestLocationPermissionsCommandHandlerAsync(true).ConfigureAwait(false);
        }

        private async Task RequestLocationPermissionsCommandHandlerAsync(bool isFirstlyDisplayed)
        {
            // On Android the flag is reset to an undetermined state until a result is set below.
            if (Device.RuntimePlatform.Equals("Android")) IsLocationEnabled = null;

            var status = await Permissions.CheckStatusAsync<
                Permissions.LocationWhenInUse>();

            // On iOS a denied or restricted status ends here. The alert can open the device
            // settings, but IsLocationEnabled becomes false whatever the user picks, so a changed
            // setting only counts on a later check. On Android these statuses fall through to
            // RequestAsync.
            if (status.Equals(PermissionStatus.Restricted) || status.Equals(PermissionStatus.Denied))
            {
                if (Device.RuntimePlatform.Equals("iOS"))
                {
                    var changedStatus = await _viewNavigation.DisplayAlertAsync
                    (
                        AppResources.PermissionRequired,
                        AppResources.LocationPermissionRequiredDescription,
                        AppResources.Ok,
                        AppResources.Cancel
                    );
                    if (changedStatus) _deviceService.ShowSettings();

                    IsLocationEnabled = false;

                    return;
                }
            }

            if (!status.Equals(PermissionStatus.Granted))
            {
                status = await Permissions.RequestAsync<Permissions.LocationWhenInUse>();
                // The flag follows the request result, and the method returns without locating the
                // user even when access is granted now.
                IsLocationEnabled = status.Equals(PermissionStatus.Granted);

                return;
            }

            IsLocationEnabled = true;
            // The non-short-circuit | still evaluates both operands. Only a manual retry on a
            // non-Android platform goes on to locate the user.
            if (Device.RuntimePlatform.Equals("Android") | isFirstlyDisplayed) return;
            
            try
            {
                // A null last known location does nothing. Any exception is swallowed, so
                // IsLocationEnabled stays true and the map simply isn't moved.
                var currentLocation = await Geolocation.GetLastKnownLocationAsync();
                if (currentLocation is null) return;

                DisplayUserOnMapCommand?.Execute((currentLocation.Latitude, currentLocation.Longitude));
            }
            catch
            {
            }
        }
    }
}
