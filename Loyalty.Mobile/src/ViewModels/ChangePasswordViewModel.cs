/*
 * Handles the step of setting a new password after a confirmation code. CodeValidationViewModel
 * runs the code check, and its OnCodeConfirmed event supplies the authorization token, a password
 * pattern and a description. Until that event fires, the token is null and no pattern applies.
 * Each edit of either password field recomputes CanExecute. The command sends the new password,
 * that token and a credentials token to the remote data service, then goes back one page on
 * success.
 */
using System;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels.Abstract;
using System.Windows.Input;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Exceptions;
using Xamarin.Forms;
using Loyalty.Mobile.Views.Infrastructure;
using Loyalty.Mobile.Providers;
using System.Text.RegularExpressions;
using System.Threading;
using Loyalty.Mobile.ViewModels.Args;
using Xamarin.Essentials;
using Plugin.Settings.Abstractions;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.ViewModels
{
    public class ChangePasswordViewModel : WebServiceViewModel
    {
        /// <summary>
        /// Both fields are set only by the code-confirmed event handler.
        /// </summary>
        private string _passwordPattern;
        private string _authorizationToken;

        protected IViewNavigation _viewNavigation;

        public string NewPasswordTitle { get; }
        public string NewPasswordCaption { get; }
        public string ConfirmedPasswordCaption { get; }
        public string ConfirmedPasswordDescription { get; }
        public string Title { get; }

        private string _newPasswordDescription;

        public string NewPasswordDescription
        {
            get => _newPasswordDescription;
            private set => SetProperty(ref _newPasswordDescription, value);
        }

        #region Passwords

        private string _newPassword;
        private string _confirmedPassword;

        public string NewPassword
        {
            get => _newPassword;
            set
            {
                // CanExecute is refreshed on every change of either field, after the new value is
                // stored.
                SetProperty(ref _newPassword, value);
                UpdateCanExecute();
            }
        }
        public string ConfirmedPassword
        {
            get => _confirmedPassword;
            set
            {
                SetProperty(ref _confirmedPassword, value);
                UpdateCanExecute();
            }
        }

        #endregion Passwords

        public ICommand GoBackCommand { get; }
        
        public CodeValidationViewModel CodeValidationViewModel { get; }

        public ChangePasswordViewModel(
            ICustomerProvider customerProvider,
            IRemoteDataService remoteDataService,
            ISettings settings,
            IViewNavigation viewNavigation,
            ILoyaltyCredentialsProvider loyaltyConnectionProvider,
            CodeValidationViewModel codeValidationViewModel)
            : base(customerProvider, remoteDataService, settings, loyaltyConnectionProvider)
        {
            _viewNavigation = viewNavigation;
            CodeValidationViewModel = codeValidationViewModel;

            CodeValidationViewModel.OnCodeConfirmed += CodeValidationViewModel_OnCodeConfirmed;

            Title = AppResources.ChangedPassword;
            NewPasswordTitle = AppResources.NewPassword;
            NewPasswordCaption = AppResources.ComeUpWithNewPassword;
            ConfirmedPasswordCaption = AppResources.OnceAgain;
            ConfirmedPasswordDescription = AppResources.PasswordConfirmationDescription;
            CommandText = AppResources.Approve;
            GoBackCommand = new Command(async x => await GoBackCommandHandlerAsync(x).ConfigureAwait(false));
        }

        /// <summary>
        /// Enables the command only when the new password is non-empty, matches the pattern if one
        /// is known, and equals the confirmation by ordinal, case-sensitive comparison. Example:
        /// with pattern \d, new "abc1" and confirmation "abc1" give true, while confirmation "Abc1"
        /// gives false. Regex.Match succeeds on a match anywhere in the text unless the pattern is
        /// anchored.
        /// </summary>
        private void UpdateCanExecute()
        {
            var isPasswordValid = true;

            if (!string.IsNullOrEmpty(NewPassword)
                && !string.IsNullOrEmpty(_passwordPattern))
            {
                isPasswordValid = Regex.Match(NewPassword, _passwordPattern).Success;
            }

            CanExecute = !string.IsNullOrEmpty(NewPassword)
                && isPasswordValid
                && !string.IsNullOrEmpty(ConfirmedPassword)
                && ConfirmedPassword.Equals(NewPassword);
        }

        protected override async Task CommandHandlerAsync(object b)
        {
            // Offline is reported before the loading state is set, so the form stays usable.
            if (!_connectivity.IsConnected) //не подключился к интернет
            {
                _viewNavigation.DisplayAlert(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription, AppResources.Ok);
                return;
            }

            // Without a loyalty credentials provider the command returns silently, before any
            // loading state.
            if (!(_credentialsProvider is ILoyaltyCredentialsProvider loyaltyCredentialsProvider))
                return;

            SetIsLoading(true);

            // This credentials token is separate from the authorization token received at code
            // confirmation; both go into the request.
            var token = await loyaltyCredentialsProvider.GetTokenAsync();

            await CommonFuncExtentions.WithTryAsync(
                operation: () => _remoteDataService.UpdatePasswordAsync(
                    NewPassword,
                    _authorizationToken,
                    loyaltyCredentialsProvider.Url,
                    token,
                    CustomerProvider.ApplicationId,
                    CancellationToken.None),
                successHandler: () =>
                {
                    // Navigation back is started without being awaited, and then the success alert
                    // is shown.
                    _viewNavigation.BackwardAsync(1);
                    _viewNavigation.DisplayAlert(null, AppResources.PasswordChangedSuccessfully, AppResources.Ok);
                },
                exceptionHandler: ex =>
                {
                    // Cancellation stays silent, a LoyaltyException shows its own message, and
                    // anything else shows the generic send error.
                    if (ex is OperationCanceledByUserException)
                        return;

                    if (ex is LoyaltyException ex1)
                    {
                        _viewNavigation.DisplayAlert(AppResources.Warning, ex1.Message, AppResources.Ok);
                        return;
                    }

                    _viewNavigation.DisplayAlert(AppResources.Warning, AppResources.DataSendError, AppResources.Ok);
                });

            SetIsLoading(false);
        }

        private Task GoBackCommandHandlerAsync(object b)
        {
            return _viewNavigation.BackwardAsync(1);
        }

        private void CodeValidationViewModel_OnCodeConfirmed(
            object sender, ConfirmationCodeConfirmedEventArgs e)
        {
            _authorizationToken = e.AuthorizationToken;
            _passwordPattern = e.PasswordPattern;
            NewPasswordDescription = e.PasswordDescription;
        }

        /// <summary>
        /// Initialization delegates entirely to the code validation step; this view model loads
        /// nothing of its own.
        /// </summary>
        public Task InitiallyUpdateAsync()
        {
            return CodeValidationViewModel.InitiallyUpdateAsync();
        }
    }
}
