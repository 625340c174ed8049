using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Plugin.Settings.Abstractions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Providers
{
    /// <summary>
    /// Holds the loyalty URL and token. The URL is kept in settings. The token is kept in secure
    /// storage, with a settings fallback on read. Token readers wait until initialization is marked
    /// complete.
    /// </summary>
    public class LoyaltyCredentialsProvider : ILoyaltyCredentialsProvider
    {
        private const string LoyaltyTokenKeyName = "loyalty_token_key_name";

        private ISettings _settings;
        private ISecureStorage _secureStorage;
        private string _token;
        /// <summary>
        /// An int so that Interlocked.Exchange can set it: 0 means not yet initialized, 1 means
        /// done.
        /// </summary>
        private int _isInitializationCompleted;
        private bool _isTokenApplicable;

        /// <summary>
        /// Completed at most once. Later TrySetResult calls have no effect, and token readers await
        /// this task until then.
        /// </summary>
        private TaskCompletionSource<bool> _tokenInitializationTaskSource =
            new TaskCompletionSource<bool>();

        /// <summary>
        /// Используется для отложенного вызова асинхронных задач (например, запуска синхронизации полного).
        /// </summary>
        public event EventHandler OnSet;

        /// <summary>
        /// Возвращает LoyaltyUrl.
        /// </summary>
        public string Url { get; private set; }

        
        public LoyaltyCredentialsProvider(
            ISettings settings,
            ISecureStorage secureStorage)
        {
            _settings = settings;
            _secureStorage = secureStorage;
            
            // Defaults to true when nothing has been stored yet.
            _isTokenApplicable = _settings.GetValueOrDefault("is-token-applicable", true, null);
            Url = _settings.GetValueOrDefault("LoyaltyUrl", null, null);
        }

        /// <summary>
        /// Запускает событие <see cref="OnSet"/> если заполнены все необходимые данные.
        /// </summary>
        private void TryRaiseOnSetEvent()
        {
            // Same three conditions as GetAreSetAsync. The event fires only once URL, token and
            // applicability all hold.
            if (string.IsNullOrEmpty(Url) || string.IsNullOrEmpty(_token) || !_isTokenApplicable)
            {
                return;
            }

            OnSet?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Обрабатывает состояние об инициализации токена.
        /// </summary>
        private void HandleTokenSet()
        {
            // Readers that see 1 skip awaiting the task source.
            Interlocked.Exchange(ref _isInitializationCompleted, 1);
            
            // Указать, что инициализация проведена,
            // чтобы другие задачи, завязанные на токен, отработали.
            _tokenInitializationTaskSource.TrySetResult(true);
        }

        /// <summary>
        /// Возвращает черновой токен, который записывался во время регистрации.
        /// </summary>
        public Task<string> GetDraftTokenAsync() => CommonFuncExtentions.WithTryAsync(() => _secureStorage.GetAsync(LoyaltyTokenKeyName), (Action<string>)null, null);

        /// <summary>
        /// Устанавливает адресс лоялти.
        /// </summary>
        /// <param name="url"> Адресс лоялти. </param>
        public void SetUrl(string url)
        {
            // An empty URL is ignored and does not clear the stored one.
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            _settings.AddOrUpdateValue("LoyaltyUrl", url);
            Url = url;
            TryRaiseOnSetEvent();
        }

        /// <summary>
        /// Устанавливает токен.
        /// </summary>
        /// <param name="token"> Устанавливаемый токен. </param>
        /// <param name="applicable"> Признак применимости токена. </param>
        public async Task SetTokenAsync(string token, bool applicable)
        {
            // An empty token is ignored and leaves applicability unchanged.
            if (string.IsNullOrEmpty(token))
            {
                return;
            }

            // Applicability is stored before the secure write, so it is kept even if that write
            // fails.
            _isTokenApplicable = applicable;
            _settings.AddOrUpdateValue("is-token-applicable", applicable);
            
            // The in-memory token is assigned only in the callback passed with the secure write. A
            // token marked not applicable does not complete initialization, so waiting readers
            // keep waiting.
            await CommonFuncExtentions.WithTryAsync(() => _secureStorage.SetAsync(LoyaltyTokenKeyName, token), () =>
            {
                _token = token;

                if (!applicable)
                {
                    return;
                }

                HandleTokenSet();
            }, null);

            TryRaiseOnSetEvent();
        }

        public async Task<string> GetTokenAsync()
        {
            // Waits until InitiallyUpdateAsync or an applicable SetTokenAsync has run.
            if (_isInitializationCompleted == 0)
            {
                await _tokenInitializationTaskSource.Task;
            }

            return _token;
        }

        /// <summary>
        /// Возвращает признак того, что в провайдере были установлены учетные данные лоялти
        /// (с учетом всех условий для валидности данных).
        /// </summary>
        /// <returns> Да/нет. </returns>
        public async Task<bool> GetAreSetAsync()
        {
            if (_isInitializationCompleted == 0)
            {
                await _tokenInitializationTaskSource.Task;
            }

            return
                !string.IsNullOrEmpty(Url) &&
                !string.IsNullOrEmpty(_token) &&
                _isTokenApplicable;
        }

        /// <summary>
        /// Проинициализировать состояние.
        /// </summary>
        /// <returns> Задача. </returns>
        public async Task InitiallyUpdateAsync()
        {
            // Secure storage is read first. On an exception the token comes from the
            // "LoyaltyToken" setting.
            await CommonFuncExtentions.WithTryAsync(() => _secureStorage.GetAsync(LoyaltyTokenKeyName),
                t => _token = t, ex => _token = _settings.GetValueOrDefault("LoyaltyToken", null, null)).ConfigureAwait(false);

            // The same setting is also used when secure storage returned nothing.
            if (string.IsNullOrEmpty(_token))
            {
                _token = _settings.GetValueOrDefault("LoyaltyToken", null, null);
            }

            // Completes initialization even when the token is still null, so waiters resume and
            // get null.
            HandleTokenSet();
        }

        /// <summary>
        /// Устанавливает признак применимости токена лоялти.
        /// </summary>
        /// <param name="tokenApplicable"> Признак применимости токена для лоялти. </param>
        public void SetApplicable(bool tokenApplicable)
        {
            // Changes applicability without a token and does not complete initialization.
            _isTokenApplicable = tokenApplicable;
            _settings.AddOrUpdateValue("is-token-applicable", tokenApplicable);
            
            TryRaiseOnSetEvent();
        }
    }
}
