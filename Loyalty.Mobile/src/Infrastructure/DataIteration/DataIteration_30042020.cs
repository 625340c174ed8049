/*
 * Data iteration 2 moves three values from plain ISettings storage into ISecureStorage under new
 * key names: the loyalty token, the mobile server token and the phone number. The moves run one
 * after another. A value that is missing or empty is skipped, so once a value has been moved and
 * its setting removed, running this again does nothing for it.
 */
using System.Threading.Tasks;
using Loyalty.Mobile.Infrastructure.DataIteration.Attributes;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Plugin.Settings.Abstractions;

namespace Loyalty.Mobile.Infrastructure.DataIteration
{
    [Iteration(2)]
    public class DataIteration_30042020 : IIteration
    {
        private ISettings _settings;
        private ISecureStorage _secureStorage;

        public DataIteration_30042020(ISettings settings, ISecureStorage secureStorage)
        {
            _settings = settings;
            _secureStorage = secureStorage;
        }

        public async Task IterateAsync()
        {
            // Each move is awaited before the next starts, so the three secure-storage writes
            // never overlap.
            await MoveLoyaltyTokenToSecureStorageAsync().ConfigureAwait(false);
            await MoveMobileServerTokenToSecureStorageAsync().ConfigureAwait(false);
            await MovePhoneNumberToSecureStorageAsync().ConfigureAwait(false);
        }

        private async Task MoveLoyaltyTokenToSecureStorageAsync()
        {
            // A null default means a key that was never stored yields null, which the empty check
            // below turns into an early return.
            var token = _settings.GetValueOrDefault("LoyaltyToken", null, null);

            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            
            // The secure write and the removal of the old "LoyaltyToken" setting are passed
            // together to WithTryAsync. The old and new key names differ, so code reading either
            // store must use the matching name.
            await CommonFuncExtentions.WithTryAsync(() => _secureStorage.SetAsync("loyalty_token_key_name", token), () => _settings.Remove("LoyaltyToken"), null).ConfigureAwait(false);
        }

        private async Task MoveMobileServerTokenToSecureStorageAsync()
        {
            var token = _settings.GetValueOrDefault("MobileServerToken", null, null);

            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            await CommonFuncExtentions.WithTryAsync(() => _secureStorage.SetAsync("mobile_server_token_key_name", token), () => _settings.Remove("MobileServerToken"), null).ConfigureAwait(false);
        }

        private async Task MovePhoneNumberToSecureStorageAsync()
        {
            var phoneNumber = _settings.GetValueOrDefault("PhoneNumber", null, null);

            if (string.IsNullOrEmpty(phoneNumber))
            {
                return;
            }

            // The phone number goes under the key "phone", unlike the "_key_name" suffix used for
            // the two tokens.
            await CommonFuncExtentions.WithTryAsync(() => _secureStorage.SetAsync("phone", phoneNumber), () => _settings.Remove("PhoneNumber"), null).ConfigureAwait(false);
        }
    }
}
