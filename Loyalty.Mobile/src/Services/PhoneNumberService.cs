/*
 * Stores the phone number in secure storage under "phone". The plain settings key "PhoneNumber"
 * serves as a fallback when the secure call raises an error.
 */
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Plugin.Settings.Abstractions;
using System;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services
{
    public class PhoneNumberService : IPhoneNumberService
    {
        private ISettings _settings;
        private ISecureStorage _secureStorage;

        public PhoneNumberService(
            ISettings settings,
            ISecureStorage secureStorage)
        {
            _settings = settings;
            _secureStorage = secureStorage;
        }

        public Task SetAsync(string phoneNumber)
        {
            return CommonFuncExtentions.WithTryAsync(() =>
                {
                    return _secureStorage.SetAsync("phone", phoneNumber);
                }, null, (ex) =>
                 {
                     // Reached when the secure write throws. The number is then kept in settings
                     // so that GetAsync can still find it.
                     _settings.AddOrUpdateValue("PhoneNumber", phoneNumber);
                 });
        }

        public async Task<string> GetAsync()
        {
            string phoneNumber = null;

            await CommonFuncExtentions.WithTryAsync(
                () =>
                {
                    return _secureStorage.GetAsync("phone");
                },
                (pn) =>
                {
                    phoneNumber = pn;
                },
                (ex) =>
                {
                    phoneNumber = _settings.GetValueOrDefault("PhoneNumber", default(string));
                }).ConfigureAwait(false);

            // A null or empty secure value, as when the number was only ever written to settings,
            // also falls back to the settings key. That read can itself return null.
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                return phoneNumber;
            }

            return _settings.GetValueOrDefault("PhoneNumber", default(string));
        }
    }
}
