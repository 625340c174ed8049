/*
 * Turns a code string into a barcode image and manages the screen while it is shown.
 * DisplayBarcodeAsync and the executable command both reach CommandHandlerAsync, which picks the
 * code format from remote settings or the customer's default and passes it to DisplayData.
 * DisplayData picks the matching barcode service, switches to landscape for non-square codes,
 * raises brightness to full and renders a square image as wide as the main page. While a code is
 * shown, app sleep restores the original brightness and resume raises it again. GoBackCommand
 * navigates back and then calls ResetAsync, which returns to portrait and the original brightness
 * and detaches those events.
 */
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.Views.Infrastructure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using ZXing;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class BarcodeViewModel : ExecutableViewModel
    {
        /// <summary>
        /// Captured once in the constructor. Sleep and ResetAsync restore it.
        /// </summary>
        protected float _normalBrightness;

        /// <summary>
        /// Field initializers run before the constructor body, so this service already exists when
        /// the constructor reads the brightness.
        /// </summary>
        protected IBrightnessService _brightnessService = DependencyService.Get<IBrightnessService>();
        protected IXApplicationProvider _xApplicationProvider = DependencyService.Get<XApplicationProvider>();

        protected IEnumerable<IBarcodeService> _barcodeServices;
        protected IOrientationService _orientationService;
        protected ISettingsUpdateService _settingsUpdateService;
        protected IApplicationService _applicationService;

        /// <summary>
        /// Set true whenever brightness is raised to full, on display and on resume.
        /// </summary>
        protected bool _isScreenHighlighted;

        public ICustomerProvider CustomerProvider { get; private set; }

        private ImageSource _imageSource;
        public virtual ImageSource ImageSource
        {
            get => _imageSource;
            protected set
            {
                SetProperty(ref _imageSource, value);
            }
        }
        public ICommand GoBackCommand { get;}
        public string Title { get; protected set; }

        private bool _isRotationDescriptionVisible;
        public virtual bool IsRotationDescriptionVisible
        {
            get => _isRotationDescriptionVisible;
            set
            {
                SetProperty(ref _isRotationDescriptionVisible, value);
            }
        }

        public string BarcodeUsing { get; set; }
        public string CodeWillBeUpdatedVia { get; set; }
        public bool IsCountDownVisible { get; protected set; }
        private bool _isSplashVisible;
        public virtual bool IsSplashVisible
        {
            get => _isSplashVisible;
            set
            {
                SetProperty(ref _isSplashVisible, value);
            }
        }

        private string _splashHeader;
        public virtual string SplashHeader
        {
            get => _splashHeader;
            set
            {
                SetProperty(ref _splashHeader, value);
            }
        }

        private string _splashDescription;
        public virtual string SplashDescription
        {
            get => _splashDescription;
            set
            {
                SetProperty(ref _splashDescription, value);
            }
        }
        private bool _isLoading;
        public virtual bool IsLoading
        {
            get => _isLoading;
            protected set
            {
                SetProperty(ref _isLoading, value);
            }
        }
        private bool _isLoadingBackgroundVisible;
        public virtual bool IsLoadingBackgroundVisible
        {
            get => _isLoadingBackgroundVisible;
            protected set
            {
                SetProperty(ref _isLoadingBackgroundVisible, value);
            }
        }

        public BarcodeViewModel(IEnumerable<IBarcodeService> services, IViewNavigation viewNavigation, ICustomerProvider customerProvider,
            IOrientationService orientationService, IApplicationService applicationService, ISettingsUpdateService settingsUpdateService)
        {
            _barcodeServices = services;
            _orientationService = orientationService;

            _normalBrightness = _brightnessService.GetCurrentBrightness();

            _settingsUpdateService = settingsUpdateService;
            // The refresh is started but not awaited, so CommandHandlerAsync reads whatever
            // Settings holds when it runs. The ?. there covers Settings being null.
            _settingsUpdateService.UpdateAsync();

            _applicationService = applicationService;

            Title = AppResources.Coupon;
            // Falls back to the resource text when the customer supplies none.
            BarcodeUsing = customerProvider.OneTimeCodeBarcodeUsing ?? AppResources.BarcodeUsing;
            // Blank when the card number is part of the code; otherwise this shows the update
            // notice.
            CodeWillBeUpdatedVia = customerProvider.ShouldUseCardNumberInCode ? "" : AppResources.CodeWillBeUpdatedVia;

            CustomerProvider = customerProvider;
            GoBackCommand = new Command(async (x) => {
                await viewNavigation.BackwardAsync(1);

                // Runs after navigation completes, so the page is already gone when orientation
                // and brightness are restored.
                await ResetAsync().ConfigureAwait(false);
            });
        }
        
        protected override async System.Threading.Tasks.Task
            CommandHandlerAsync(object parameter)
        {
            // Non-string or empty parameters return before IsLoading is raised, so nothing changes
            // on screen.
            if (!(parameter is string code) || string.IsNullOrEmpty(code))
                return;

            IsLoading = true;

            // Yields 100 ms after raising IsLoading, before the synchronous rendering in
            // DisplayData.
            await Task.Delay(100);

            CodeFormat format = CustomerProvider.CodeFormat;

            // A CodeType naming a CodeFormat member overrides the customer default, and a null,
            // empty or unmatched value keeps it. Enum.TryParse here is case-sensitive and also
            // accepts numeric strings, so "1" selects the member whose value is 1.
            if (!string.IsNullOrEmpty(_settingsUpdateService.Settings?.CodeType) &&
                Enum.TryParse(typeof(CodeFormat), _settingsUpdateService.Settings?.CodeType, out var formatObject))
            {
                format = (CodeFormat)formatObject;
            }

            DisplayData(format, code, _settingsUpdateService.Settings?.ErrorCorrectionLevel);

            IsLoading = false;
        }

        protected virtual void DisplayData(CodeFormat codeFormat, string code, string errorCorrectionLevel)
        {
            // Takes the first service registered for the format.
            var currentBarcodeService = _barcodeServices.FirstOrDefault(x => x.CodeFormat.Equals(codeFormat));

            if (!currentBarcodeService.IsResultSquare)
            {
                _orientationService.SetLandscape();
                IsRotationDescriptionVisible = true;
            }

                // 1f is full brightness. The screen is not kept on.
                _brightnessService.SetBrightness(brightness: 1f, keepScreenOn: false);

            _isScreenHighlighted = true;

            // The width is truncated to int and used for both sides. For example, 411.7 gives a
            // 411×411 request.
            int size = (int)_applicationService.GetMainPageWidth();
            Stream stream = currentBarcodeService?.GetBarcodeStream(code, errorCorrectionLevel, size, size);

            ImageSource = ImageSource.FromStream(() => stream);

            IsSplashVisible = false;

            // Added on each display after removing any earlier pair, so only one of each is attached.
            Unsubscribe();
            // Each display first removes any earlier pair, so only one of each handler is
            // attached.
            _xApplicationProvider.SleepEvent += XApplicationProvider_SleepEvent;
            _xApplicationProvider.ResumeEvent += XApplicationProvider_ResumeEvent;
        }

        /// <summary>
        /// Waits 100 ms after resume before raising brightness back to full.
        /// </summary>
        protected virtual async void XApplicationProvider_ResumeEvent(object sender, ApplicationResumeEventArgs e)
        {
            await Task.Delay(100);

            _brightnessService.SetBrightness(brightness: 1f, keepScreenOn: false);

            _isScreenHighlighted = true;
        }

        protected virtual void XApplicationProvider_SleepEvent(object sender, ApplicationSleepEventArgs e)
        {
            _brightnessService.SetBrightness(brightness: _normalBrightness, keepScreenOn: false);
        }

        protected void Unsubscribe()
        {
            _xApplicationProvider.SleepEvent -= XApplicationProvider_SleepEvent;
            _xApplicationProvider.ResumeEvent -= XApplicationProvider_ResumeEvent;
        }

        /// <summary>
        /// All work here is synchronous, so a completed task is returned.
        /// </summary>
        public virtual Task ResetAsync()
        {
            _orientationService.SetPortrait();
            _brightnessService.SetBrightness(brightness: _normalBrightness, keepScreenOn: false);

            Unsubscribe();

            IsRotationDescriptionVisible = false;

            return Task.CompletedTask;
        }


        public virtual Task
            DisplayBarcodeAsync(string barcodeValue)
        {
            // Public entry point that reuses the command path, including its empty-code check and
            // format selection.
            return CommandHandlerAsync(barcodeValue);
        }
    }
}
