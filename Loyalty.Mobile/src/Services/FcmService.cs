/*
 * Registers this device's Firebase push token with the server once a server token is available
 * from `_mironorCredentialsProvider`. `UploadIfNeeded` stores that server token in a field and
 * reads the current Firebase token. If both exist it sends them at once; if Firebase has no token
 * yet, it subscribes to the token refresh event and sends when that fires. Sending is
 * fire-and-forget through an async void method wrapped in `WithTryAsync` with an empty error
 * handler. The remote data service reference is replaced whenever `RemoteProvider` raises
 * `OnRemoteChanged`.
 */
using System.Threading.Tasks;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Plugin.Settings.Abstractions;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.Services
{
    public class FcmService
    {
        #region Fields

        private IRemoteDataService _remoteDataService;
        private ISettings _settings;
        private ICustomerProvider _customerProvider;
        private IMironorCredentialsProvider _mironorCredentialsProvider;
        private readonly IDeviceService _deviceService = DependencyService.Get<IDeviceService>();

        /// <summary>
        /// Server token from the latest `UploadIfNeeded` call. The refresh handler reads it later,
        /// so a newer call changes what a pending refresh will send.
        /// </summary>
        private string mobileServerToken;

        #endregion

        #region ctor

        public FcmService(IRemoteDataService remoteDataService, ISettings settings, ICustomerProvider customerProvider, IMironorCredentialsProvider mironorCredentialsProvider, RemoteProvider remoteProvider)
        {
            _remoteDataService = remoteDataService;
            // Built before sign-in, so it takes the demo service when RemoteProvider switches to it.
            remoteProvider.OnRemoteChanged += (sender, e) => _remoteDataService = e.Remote;
            _settings = settings;
            _customerProvider = customerProvider;
            _mironorCredentialsProvider = mironorCredentialsProvider;
        }
        #endregion

        #region Methods

        public virtual async Task UploadIfNeeded()
        {
            mobileServerToken = await _mironorCredentialsProvider.GetTokenAsync();
            
            // Without a server token there is no upload and no refresh subscription.
            if (string.IsNullOrEmpty(mobileServerToken))
            {
                return;
            }

            var refreshedToken = CrossFirebasePushNotification.Current.Token;

            if (string.IsNullOrEmpty(refreshedToken))
            {
                // Firebase has no token yet, so the send waits for the refresh event. The handler
                // removes itself after the first token arrives.
                CrossFirebasePushNotification.Current.OnTokenRefresh += Current_OnTokenRefresh;
                return;
            }

            SendFcmTokenFunc(mobileServerToken, refreshedToken);
        }

        private void Current_OnTokenRefresh(object source, FirebasePushNotificationTokenEventArgs e)
        {
            // Unsubscribing first makes the handler one-shot for the token that was being waited
            // for.
            CrossFirebasePushNotification.Current.OnTokenRefresh -= Current_OnTokenRefresh;
            SendFcmTokenFunc(mobileServerToken, e.Token);
        }

        /// <summary>
        /// Async void, so callers cannot await it or observe its errors. The parameter shadows the
        /// field of the same name.
        /// </summary>
        private async void SendFcmTokenFunc(string mobileServerToken, string fcmToken)
        {
            // Sends the server token, device token, platform name, Firebase token and application
            // id in one call. The empty lambda is the error handler given to `WithTryAsync`.
            await CommonFuncExtentions.WithTryAsync(() => _remoteDataService.SendMessagingToken(mobileServerToken, _deviceService.GetDeviceToken(), _deviceService.Platform.ToString(), fcmToken, _customerProvider.ApplicationId), null, ex => { }).ConfigureAwait(false);
        }

        #endregion
    }
}
