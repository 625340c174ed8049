/*
 * Drives the phone-number step of login. The submit command is enabled only when the phone is
 * valid, the user has agreed, and the resend countdown has reached zero. On submit it hides the
 * keyboard and, if offline, defers the work until connectivity returns. `Continue` then picks the
 * real or demo data service by comparing the prefixed number with the demo number, runs an
 * optional captcha step, requests a code and opens the verification page with the details. The
 * last request time is kept in settings under "confirmation-code-requested-date", so the countdown
 * resumes whenever this view model is constructed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Autofac;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Infrastructure.Autofac;
using Loyalty.Mobile.Interface.IReCaptchaService;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.ViewModels.Models;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Views.Infrastructure;
using Loyalty.Mobile.Services.DTOs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Connectivity.Abstractions;
using static Loyalty.Mobile.Services.Abstract.IDeviceService;
using System.Collections.Generic;

namespace Loyalty.Mobile.ViewModels
{
	/// <summary>
	/// Представляет бизнес-логику страницы ввода номера телефона
	/// </summary>
	public class LoginViewModel : WebServiceViewModel
	{
        private IViewNavigation _viewNavigation;
        private string _demoAccountPhoneNumber;
        private IBuildInfoService _buildInfoService;
        private ICustomerProvider _customerProvider;
        private ILifetimeScope _lifetimeScope;
        /// <summary>
        /// Seconds left before another code may be requested; zero means a request is allowed.
        /// </summary>
        private int mCodeFreezCountDown;
        private bool mIsPhoneValid;
        private bool _agreeWithAll;

        /// <summary>
		/// Конструктор. Инициализирует поля и свойства класса <see cref="LoginViewModel"/> 
		/// согласно переданным параметрам.
		/// </summary>
		public LoginViewModel(IViewNavigation viewNavigation, IBuildInfoService buildInfoService, ICustomerProvider customerProvider, Plugin.Settings.Abstractions.ISettings settings, Abstract.IRegistrationCredentialsProvider registrationCredentialsProvider, ILifetimeScope lifetimeScope)
            : base(customerProvider, null, settings, registrationCredentialsProvider)
        {
            this._viewNavigation = viewNavigation;
            this._buildInfoService = buildInfoService;
            this._customerProvider = customerProvider;
            // Read once here; `Continue` compares it with the prefix plus the entered number.
            this._demoAccountPhoneNumber = CustomerProvider.GetDemoAccountPhoneNumber();
            this._lifetimeScope = lifetimeScope;
            this.Title = Resources.AppResources.Identification;
    		this.Description = Resources.AppResources.IsNeededToBeRegistred;
			this.CommandText = Resources.AppResources.GetVerificationCode;
            this.AgreeWithAllCaption = Resources.AppResources.IAgree;
            this.AgreementReferenceCaption = Resources.AppResources.GoToAgreementsPage;

            this.AgreedWithAllCommand = new Command(this.AgreedWithAllCommandHandler);
            this.GoToAgreementsCommand = new Command(this.GoToAgreementsCommandHandler);

            // Restores any countdown still running from a request stored in settings, so
            // re-opening the page keeps the wait.
            this.CheckForCodeResendTime();
        }

        /// <summary>
        /// Код подтверждения в секундах
        /// </summary>
        public int CodeFreezCountDown 
        {
            get => mCodeFreezCountDown;
            private set => this.SetProperty(ref mCodeFreezCountDown, value);
        }

        /// <summary>
        /// Заголовок
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// Признак того, что это страница авторизации
        /// </summary>
        protected override bool _isAutorization { get; } = true;

        /// <summary>
        /// Описание
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Подсказка для ввода номера мобильного телефона
        /// </summary>
        public string Caption { get; } = Resources.AppResources.EnterYourMobilePhoneNumber;

        /// <summary>
        /// Текст перед таймером
        /// </summary>
        public string GetCodeIn { get; } = Resources.AppResources.GetCodeIn;

        /// <summary>
        /// Текст после таймера
        /// </summary>
        public string Seconds { get; } = Resources.AppResources.Sec.ToLower();

        /// <summary>
        /// Номер телефона
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
		/// Получает или задает признак того, что введенный правильно является ли телефонный номер.
		/// </summary>
		public bool IsPhoneValid
        {
            get => mIsPhoneValid;
            set
            {
                mIsPhoneValid = value;
                // The field is written directly and `CanExecute` is recomputed, so the button
                // follows validation changes immediately.
                SetCanExecute();
            }
        }

        /// <summary>
        /// Подпись чекбокса "Согласен со всеми условиями"
        /// </summary>
        public string AgreeWithAllCaption { get; protected set; }

        /// <summary>
        /// Признак того, что пользователь согласен
        /// </summary>
        public bool AgreeWithAll
        {
            get => _agreeWithAll;
            // This setter does not recompute `CanExecute`; `AgreedWithAllCommandHandler` does that
            // after setting it.
            set => SetProperty(ref _agreeWithAll, value);
        }

        /// <summary>
        /// Ссылка на условия пользовательского соглашения
        /// </summary>
        public string AgreementReferenceCaption { get; protected set; }

        /// <summary>
        /// Команда изменения согласия со всеми условиями
        /// </summary>
        public ICommand AgreedWithAllCommand { get; private set; }

        /// <summary>
        /// Команда перехода на страницу детали соглашения
        /// </summary>
        public ICommand GoToAgreementsCommand { get; private set; }

        /// <summary>
        /// Запуск таймера
        /// </summary>
        /// <param name="count">Длительность таймера</param>
        private async Task StartResendCodeTimerAsync(int count)
        {
            this.CodeFreezCountDown = count;
            // The command stays disabled for the whole countdown, whatever the phone and agreement
            // state.
            this.CanExecute = false;

            // For count 3 the UI shows 3, 2 and 1, each for about a second, then 0.
            for (var i = count; i > 0; i--)
            {
                this.CodeFreezCountDown = i;
                await Task.Delay(TimeSpan.FromSeconds(1));
            }
            this.CodeFreezCountDown = 0;
            // Re-enables the command only if the phone is still valid and the user still agrees.
            this.SetCanExecute();
        }

        private void SetCanExecute()
        {
            // All three conditions are required: a valid phone, no countdown running and agreement
            // given.
            this.CanExecute = this.mIsPhoneValid && this.CodeFreezCountDown == 0 && this.AgreeWithAll;
        }

        private void AgreedWithAllCommandHandler(object parameter)
        {
            // Any parameter that is not a bool, such as null, is ignored and the state is left
            // unchanged.
            if (parameter is not bool agreeWithAll)
                return;

            this.AgreeWithAll = agreeWithAll;
            this.SetCanExecute();
        }

        /// <summary>
        /// Обработчик нажатия на кнопки с надписью "Пользовательское соглашение"
        /// </summary>
        private void GoToAgreementsCommandHandler(object b)
        {
            // Navigation is started without awaiting it, so the handler returns at once.
            _ = this._viewNavigation.NavigateOverAsync<AgreementViewModel>();
        }

        private void CheckForCodeResendTime(DateTime? codeLastSentDate = null)
        {
            // If no date is stored, `DateTime.MinValue` makes the elapsed time large and positive,
            // so no countdown starts.
            var codeSentDate = codeLastSentDate ?? this._settings
                .GetValueOrDefault("confirmation-code-requested-date", DateTime.MinValue);

            // With a freeze time of 1 minute and a code sent 20 s ago, elapsed is now minus (sent
            // + 60 s), which is −40 s, so the timer starts at 40. Both sides are UTC.
            var elapsed = DateTime.Now.ToUniversalTime() -
                codeSentDate.AddSeconds(TimeSpan.FromMinutes(CustomerProvider.VerificationCodeFreezTime).TotalSeconds);
            var remained = elapsed.TotalSeconds;

            if (remained >= 0)
                CodeFreezCountDown = 0;
            else
                StartResendCodeTimerAsync((int)Math.Abs(remained)).SuppressWarning();
        }

        /// <summary>
        /// Drops the references to services and commands before the base class resets its own
        /// state.
        /// </summary>
        public override void Reset()
        {
            this._viewNavigation = null;
            this._buildInfoService = null;
            this._deviceService = null;
            this._lifetimeScope = null;
            this.AgreedWithAllCommand = null;
            this.GoToAgreementsCommand = null;

            base.Reset();
        }

        protected async override Task CommandHandlerAsync(object obj)
        {
            this._deviceService.HideSoftInput();
            await Task.Delay(100);
            
            if(!_connectivity.IsConnected)
            {
                // The flag makes sure the connectivity handler is attached only once across
                // repeated taps while offline.
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }
                // `Continue` is stored here so that it can run later, once the connection is back,
                // instead of now.
                _onConnectedDelayFunc = Continue;
                _viewNavigation.DisplayAlert(Resources.AppResources.InternetConnectionIsLost, Resources.AppResources.InternetConnectionLostDescription, Resources.AppResources.Ok);
                return;
            }
            await Continue().ConfigureAwait(false);
        }

        private async Task Continue()
        {
            // Atomically sets the blocker to 1. If it was already 1, another submission is in
            // progress and this one returns. Every later exit path sets it back to 0.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
            {
                return;
            }
            // The number must match the demo number exactly, prefix included, for the demo service
            // to be used.
            var phoneNumber = CustomerProvider.PhoneNumberPrefix + PhoneNumber;
            var isDemoAccountLogin = _demoAccountPhoneNumber.Equals(phoneNumber);
            // Both services are resolved from the injected lifetime scope; the chosen one is also
            // passed on to the verification page.
            IRemoteDataService remote = !isDemoAccountLogin
                ? _lifetimeScope.Resolve<RemoteDataService>()
                : _lifetimeScope.Resolve<DemoDataService>();

            // The captcha step runs only when the customer provider has a non-empty site key.
            if (!string.IsNullOrEmpty(_customerProvider.SiteKey))
            {
                try
                {
                    // The captcha configuration is awaited before verification is attempted.
                    await remote.UseCaptchaConfig(_buildInfoService.GetVersion(), CustomerProvider.ApplicationId);
                    var reCaptchaService = DependencyService.Get<IReCaptchaService>();

                    // If no captcha service is registered, verification is skipped and the code
                    // request goes ahead.
                    if (reCaptchaService != null)
                    {
                        var result = await reCaptchaService
                            .Verify(_customerProvider.SiteKey, "https://mironor.example/mobile");
                        if (result != null)
                        {
                            // The token is kept in shared `Constants` for the following request
                            // and cleared once that request succeeds.
                            Constants.hCaptchaToken = result;
                        }
                        else
                        {
                            // A null result aborts the submission: the blocker is released and no
                            // loading indicator is shown.
                            Interlocked.Exchange(ref _concurrentBlocker, 0);
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    var error = e.Message;
                    Interlocked.Exchange(ref _concurrentBlocker, 0);
                }
            }

            // Loading stays on until the code request and its handlers have finished.
            SetIsLoading(true);

            // The first lambda handles the returned DTO; the second receives the exception if the
            // request fails.
            await new Func<Task<VerificationCodeDTO>>(() => remote.CheckPhoneNumber(phoneNumber, _buildInfoService.GetVersion(),
                    CustomerProvider.ApplicationId))
                .WithTryAsync(async dto =>
                {
                    Constants.hCaptchaToken = string.Empty;
                    // UTC is stored so that it matches the UTC clock used in
                    // `CheckForCodeResendTime`.
                    var date = DateTime.Now.ToUniversalTime();
                    _settings.AddOrUpdateValue("confirmation-code-requested-date", date);
                    // The date is passed directly, so the countdown starts at the full freeze time
                    // without re-reading settings.
                    CheckForCodeResendTime(date);
                    // The callback fills `ConfirmationCodeInfo` on the new page's view model,
                    // handing it the lifetime, tries, number, service and demo flag.
                    _= await _viewNavigation.NavigateOverAsync<VerificationCodeViewModel>(x =>
                    {
                        if (x is VerificationCodeViewModel verificationCodeViewModel)
                        {
                            verificationCodeViewModel.ConfirmationCodeInfo = new ConfirmationCodeInfo
                            {
                                LifeTime = dto.LifeTime,
                                TryCountVerification = dto.TryCountVerification,
                                PhoneNumber = phoneNumber,
                                RemoteDataService = remote,
                                IsDemo = isDemoAccountLogin
                            };
                        }
                        return Task.CompletedTask;
                    }).ConfigureAwait(false);
                }, ex =>
                {
                    // Cancellation by the user is silent; no alert is shown.
                    if (ex is OperationCanceledByUserException)
                        return;

                    // A `LoyaltyException` shows its own message; any other exception shows the
                    // generic send-error text.
                    if (ex is LoyaltyException loyaltyException)
                    {
                        _viewNavigation.DisplayAlert(Resources.AppResources.Warning, loyaltyException.Message, Resources.AppResources.Ok);
                    }
                    else
                    {
                        _viewNavigation.DisplayAlert(Resources.AppResources.Warning, Resources.AppResources.DataSendError, Resources.AppResources.Ok);
                    }
                });
            // The blocker is released only after the request and its handlers are done, so a
            // second tap in the meantime is ignored.
            Interlocked.Exchange(ref _concurrentBlocker, 0);
            SetIsLoading(false);
        }
    }
}
