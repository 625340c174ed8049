/*
 * Keeps a mobile server token in secure storage, with a settings entry as a backup, and caches it
 * in memory once it is set or read. SetTokenAsync writes to secure storage and hands WithTryAsync
 * a settings write for the failure branch. GetTokenAsync returns the cached value if there is one.
 * Otherwise it tries secure storage and then the "MobileServerToken" setting.
 */
using System;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Plugin.Settings.Abstractions;

namespace Loyalty.Mobile.Providers
{
    public class MironorCredentialsProvider : IMironorCredentialsProvider
    {
        private const string MobileServerTokenKeyName = "mobile_server_token_key_name";

        private string _token;
        private ISettings _settings;
        private ISecureStorage _secureStorage;

        public MironorCredentialsProvider(ISettings settings, ISecureStorage secureStorage)
        {
            _settings = settings;
            _secureStorage = secureStorage;
        }
        
        /// <summary>
        /// Устанавливает токен.
        /// </summary>
        /// <param name="token"> Устанавливаемый токен. </param>
        /// <param name="applicable"> Признак применимости токена. </param>
        public async Task SetTokenAsync(string token, bool applicable)
        {
            // A null or empty token is ignored, leaving both stores and the cache unchanged.
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            await CommonFuncExtentions.WithTryAsync(
                () => _secureStorage.SetAsync(MobileServerTokenKeyName, token),
                (Func<Task>)null, 
                ex => _settings.AddOrUpdateValue("MobileServerToken", token));

            // The token is cached after the storage attempt, so later GetTokenAsync calls return
            // it without touching either store.
            _token = token;
        }
        
        public async Task<string> GetTokenAsync()
        {
            // An empty cached string counts as unset and triggers a storage read.
            if (!string.IsNullOrEmpty(_token))
            {
                return _token;
            }

            await CommonFuncExtentions.WithTryAsync(
                () => _secureStorage.GetAsync(MobileServerTokenKeyName),
                token => _token = token,
                ex => _token = _settings.GetValueOrDefault("MobileServerToken", null, null)).ConfigureAwait(false);

            // If the value is still empty after the secure storage read, the settings copy written
            // by SetTokenAsync's fallback is tried next.
            if (!string.IsNullOrEmpty(_token))
            {
                return _token;
            }
            
            // Токен не записался в новое место.
            _token = _settings.GetValueOrDefault("MobileServerToken", null, null);
            
            return _token;
        }

        public void SetApplicable(bool applicable)
        {
            throw new NotImplementedException();
        }
    }
}
