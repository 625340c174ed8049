/*
 * Drives a confirmation-code screen. It asks the remote service to send a verification code and
 * then checks the code the user enters. On success it raises OnCodeConfirmed with an authorization
 * token and the password pattern and description, then hides itself. Both command handlers share
 * _concurrentBlocker through Interlocked, so requesting a code and checking one never overlap.
 * InitiallyUpdateAsync either resumes a pending countdown or requests a fresh code.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Settings.Abstractions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Views;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.ViewModels.Args;

namespace Loyalty.Mobile.ViewModels
{
    public class CodeValidationViewModel : CodeValidationCommonViewModel
    {
        private bool _isVisible;

        public bool IsVisible
        {
            get => _isVisible;
            private set => SetProperty(ref _isVisible, value);
        }

        public CodeValidationViewModel(ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            ISettings settings,
            Views.Infrastructure.IViewNavigation viewNavigation,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider) : base(customerProvider, remoteDataService, settings, viewNavigation, loyaltyCredentialsProvider)
        {
            IsVisible = true;
        }

        public event EventHandler<ConfirmationCodeConfirmedEventArgs> OnCodeConfirmed;

        protected override async Task CommandHandlerAsync(object parameter)
        {
            // The flag is set to 1 only if it was 0. A second tap, or a validation already in
            // progress, makes this call return at once.
            if (Interlocked.CompareExchange(ref _concurrentBlocker, 1, 0) != 0)
                return;

            if (!_connectivity.IsConnected)
            {
                _viewNavigation.DisplayAlert(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription, AppResources.Ok);
                // The flag is released before returning so a retry after reconnecting is accepted.
                Interlocked.CompareExchange(ref _concurrentBlocker, 0, 1);
                return;
            }

            IsLoading = true;

            var token = await _loyaltyCredentialsProvider.GetTokenAsync();

            // When the response or its LifeTime is null, ConfirmationCodeRequestSucceeded receives
            // 1. Failures go to RequestFailed with the resend-failed message.
            await CommonFuncExtentions.WithTryAsync(() => _remoteDataService.GetPasswordVerificationCodeAsync(_loyaltyCredentialsProvider.Url,
                    token, CustomerProvider.ApplicationId, CancellationToken.None),
                (dto) => ConfirmationCodeRequestSucceeded(dto?.LifeTime ?? 1),
                (ex) => RequestFailed(ex, AppResources.VerificationCodeResendRequestFaild));

            // Reached after WithTryAsync has run either callback, which lets the next request
            // through.
            Interlocked.CompareExchange(ref _concurrentBlocker, 0, 1);
            IsLoading = false;
        }

        protected override async Task ConfirmationCodeValidateCommandHandlerAsync(object parameter)
        {
            // The type check runs first, so a non-string parameter returns without taking the
            // blocker.
            if (!(parameter is string code) || Interlocked.CompareExchange(ref _concurrentBlocker, 1, 0) != 0)
                return;

            if (!_connectivity.IsConnected)
            {
                _viewNavigation.DisplayAlert(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription, AppResources.Ok);
                Interlocked.CompareExchange(ref _concurrentBlocker, 0, 1);
                return;
            }

            IsCodeVerificationProcess = true;

            var token = await _loyaltyCredentialsProvider.GetTokenAsync();

            await CommonFuncExtentions.WithTryAsync(() => _remoteDataService.CheckPasswordVerificationCodeAsync(code, _loyaltyCredentialsProvider.Url,
                    token, CustomerProvider.ApplicationId, CancellationToken.None),
                (dto) =>
                {
                    // Stops the code-lifetime countdown and clears the resend freeze. Subscribers
                    // are notified before the view is hidden.
                    _codeLifetimeCancellationTokenSource.Cancel();
                    SmsFreezCountDown = 0;
                    SetCanExecute(true);
                    OnCodeConfirmed?.Invoke(this, new ConfirmationCodeConfirmedEventArgs
                    {
                        AuthorizationToken = dto.AuthorizationToken,
                        PasswordPattern = dto.Pattern,
                        PasswordDescription = dto.Description
                    });
                    IsVisible = false;
                },
                (ex) => RequestFailed(ex, AppResources.ConfirmationCodeValidationFailedMessage));

            Interlocked.CompareExchange(ref _concurrentBlocker, 0, 1);
            IsCodeVerificationProcess = false;
        }

        /// <summary>
        /// A stored delay of 30, for example, restarts the timer from 30 without awaiting it and
        /// sends no request. A value of 0 or less requests a code now.
        /// </summary>
        public async Task InitiallyUpdateAsync()
        {
            var initialValue = GetConfirmationCodeRequestDelay();
            if (initialValue > 0)
            {
                StartConfirmationCodeRequestTimerAsync(initialValue).SuppressWarning();
                return;
            }

            await CommandHandlerAsync(null).ConfigureAwait(false);
        }
    }
}
