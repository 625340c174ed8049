/*
 * Keeps the card-binding activity flags in step across local settings, a UserPreferences view
 * model and the remote service. The constructor seeds the model from settings, and both flags
 * default to true. UpdateRemotelyAsync fetches the flags, persists them, swaps in a new model and
 * raises Updated. Set writes the caller's values into settings and into the current model without
 * raising the event. Calls use whichever remote service RemoteProvider reported last.
 */
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Plugin.Settings.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services
{
    public class UserPreferencesUpdateService : IUserPreferencesUpdateService
    {
        private ICustomerProvider _customerProvider;
        /// <summary>
        /// Not readonly because the OnRemoteChanged handler reassigns it after construction.
        /// </summary>
        private IRemoteDataService _remoteDataService;
        private ILoyaltyCredentialsProvider _loyaltyCredentialsProvider;
        private ISettings _settings;

        public event EventHandler<UserPreferencesUpdatedEventArgs> Updated;
        public UserPreferencesViewModel UserPreferences { get; private set; }

        public UserPreferencesUpdateService(ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            ILoyaltyCredentialsProvider connectionProvider,
            ISettings settings,
            RemoteProvider remoteProvider)
        {
            _customerProvider = customerProvider;
            _remoteDataService = remoteDataService;
            _loyaltyCredentialsProvider = connectionProvider;
            _settings = settings;
            // Built before sign-in, so it takes the demo service when RemoteProvider switches to it.
            remoteProvider.OnRemoteChanged += (sender, e) => _remoteDataService = e.Remote;

            // Uses the same keys that UpdateRemotelyAsync and Set write; when nothing is stored
            // yet, both flags read as true.
            UserPreferences = new UserPreferencesViewModel()
            {
                VirtualCardBindingActivityEnabled = _settings.GetValueOrDefault("virtualcardbindingactivityenabled", true),
                PhysicalCardBindingActivityEnabled = _settings.GetValueOrDefault("physicalcardbindingactivityenabled", true)
            };
        }

        public async Task UpdateRemotelyAsync()
        {
            // If getting the token or the remote call fails, the exception propagates before
            // settings or the model change.
            var token = await _loyaltyCredentialsProvider.GetTokenAsync();
            var dto = await _remoteDataService.GetCardActivityAsync(
                _loyaltyCredentialsProvider.Url,
                token,
                _customerProvider.ApplicationId,
                CancellationToken.None);

            _settings.AddOrUpdateValue("virtualcardbindingactivityenabled", dto.VirtualCardBindingActivityEnabled);
            _settings.AddOrUpdateValue("physicalcardbindingactivityenabled", dto.PhysicalCardBindingActivityEnabled);
            // Replaces the model rather than editing it, so code still holding the old
            // UserPreferences object keeps the old values.
            UserPreferences = new UserPreferencesViewModel()
            {
                VirtualCardBindingActivityEnabled = dto.VirtualCardBindingActivityEnabled,
                PhysicalCardBindingActivityEnabled = dto.PhysicalCardBindingActivityEnabled
            };

            // Raised only after settings and the model hold the new flags, so handlers that read
            // UserPreferences see them.
            Updated?.Invoke(this, new UserPreferencesUpdatedEventArgs()
            {
                VirtualCardBindingActivityEnabled = dto.VirtualCardBindingActivityEnabled,
                PhysicalCardBindingActivityEnabled = dto.PhysicalCardBindingActivityEnabled
            });
        }

        public void Set(UserPreferencesViewModel userPreferencesViewModel)
        {
            // Edits the existing model in place and raises no Updated event; a null argument
            // throws before anything is written.
            _settings.AddOrUpdateValue("virtualcardbindingactivityenabled", userPreferencesViewModel.VirtualCardBindingActivityEnabled);
            UserPreferences.VirtualCardBindingActivityEnabled = userPreferencesViewModel.VirtualCardBindingActivityEnabled;
            _settings.AddOrUpdateValue("physicalcardbindingactivityenabled", userPreferencesViewModel.PhysicalCardBindingActivityEnabled);
            UserPreferences.PhysicalCardBindingActivityEnabled = userPreferencesViewModel.PhysicalCardBindingActivityEnabled;
        }
    }
}
