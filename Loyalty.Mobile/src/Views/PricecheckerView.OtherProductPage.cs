/*
 * Runs a camera barcode-scanning page that sends scanned codes to a price-check view model and
 * resizes a draggable results panel as the user drags it. The ZXing result handler either routes a
 * "Loyalty/<guid>/<value>" card code through MessagingCenter or passes the text on the main thread
 * to ScanCompleted and then LinearPriceCheck. View-model handlers are attached in
 * UpdateBindingContext and detached in CustomOnDisappearing. A one-second timer lives from
 * OnAppearing to OnDisappearing. It clears the repeated-code guard and resumes scanning after drag
 * pauses, sharing _lastScannedString, _lastScannedTime, _skipedFrame and _lastSkipedFrameTime with
 * the scan and drag handlers.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Loyalty.Mobile.Events;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Args;
using Loyalty.Mobile.Views.Animations;
using Loyalty.Mobile.Views.Enums;
using Loyalty.Mobile.Views.Events;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing;
using TrackingService = Loyalty.Mobile.Services.TrackingService;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PricecheckerView : DisposableView
    {
        public PricecheckerView()
        {
            InitializeComponent();
            // UpdateBindingContext casts this context to PricecheckerViewModel. If the cast fails,
            // _viewModel stays null and no view-model handlers are attached.
            BindingContext = BasePageViewModel.Instance;

            _draggableView.DisableDragEvent += OnDisableDrag;
            _draggableView.EnableDragEvent += OnEnableDrag;
            _draggableView.DragDownEvent += OnDrag;

            _zxingScannerView.Options.PossibleFormats.Add(BarcodeFormat.ITF);
        }

        public void CustomOnDisappearing(TaskCompletionSource<bool> taskCompletionSource)
        {
            if (_viewModel != null)
            {
                // Detaching before disappearing means a later UpdateBindingContext can subscribe
                // again without the handlers firing twice.
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                _viewModel.PriceChecked -= OnPriceChecked;
            }

            OnDisappearing(taskCompletionSource);
        }

        protected override void UpdateBindingContext()
        {
            base.UpdateBindingContext();

            _viewModel = BindingContext as PricecheckerViewModel;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
                _viewModel.PriceChecked += OnPriceChecked;
            }
        }

        protected override void OnAppearing()
        {
            // Open popups are closed on a background task that is not awaited, so base.OnAppearing
            // may run before they are gone.
            if (PopupNavigation.Instance.PopupStack.Any())
            {
                Task.Run(async () => { await PopupNavigation.Instance.PopAllAsync(); });
            }

            base.OnAppearing();

            ManageCameraUsing = true;
            EnableTorch = false;

            // OnDisappearing stops and disposes this timer, so one timer ticks for each visible
            // period.
            _timer = new Timer(TimeSpan.FromSeconds(1));
            _timer.Elapsed += OnTimerElapsed;
            _timer.Start();
        }

        protected override void OnDisappearing(TaskCompletionSource<bool> taskCompletionSource)
        {
            base.OnDisappearing(taskCompletionSource);

            _timer?.Stop();
            _timer?.Dispose();

            _zxingScannerView.IsScanning = false;
            ManageCameraUsing = false;
        }

        private void ScanCompleted(string code)
        {
            TrackingService.Instance.CaptureEvent($"PriceChecker - ScanCompleted (code = {code})");

            // Empty codes are still logged but go no further.
            if (string.IsNullOrEmpty(code))
            {
                return;
            }

            // Scanning is switched back on before the price check so the camera keeps reading.
            ContinueScanning();
            LinearPriceCheck(code);
        }

        private void ContinueScanning() =>
            _zxingScannerView.IsScanning = true;

        private void LinearPriceCheck(string code)
        {
            // When offline the code is not recorded, so the same code is checked again on its next
            // read once connected.
            if (!App.Current.Container.Resolve<IConnectivityService>().IsConnected)
            {
                return;
            }

            TrackingService.Instance.CaptureEvent($"PriceChecker - LinearPriceCheck (code = {code})");

            // A repeated code only refreshes the timestamp. The timer clears the code after 3 s
            // without a repeat, so a barcode held in view for reads at 0 s, 1 s and 2 s gives one
            // check; a read after about 5 s gives another.
            if (_lastScannedString == code)
            {
                _lastScannedTime = DateTime.Now;
                return;
            }

            _lastScannedString = code;
            _lastScannedTime = DateTime.Now;

            // Other subscribers are notified before the view model's command runs.
            MessagingCenter.Instance.Send(new StubEventArgs(), MessageMarks.LinearPriceCheck);
            _viewModel?.LinearPriceCheckCommand.Execute(code);
        }

        private void OnTimerElapsed(object sender, EventArgs e)
        {
            var now = DateTime.Now;

            // With one-second ticks, the code is cleared between 3 s and about 4 s after its last
            // read.
            if ((now - _lastScannedTime).TotalMilliseconds > 3000)
            {
                _lastScannedString = null;
            }

            // Ten seconds after the last drag pause, the pause counter resets and scanning
            // restarts if it is still off.
            if ((now - _lastSkipedFrameTime).TotalMilliseconds > 10000 && _skipedFrame > 0)
            {
                _skipedFrame = 0;
                if (!_zxingScannerView.IsScanning)
                {
                    _zxingScannerView.IsScanning = true;
                }
            }
        }

        private void EnableUIElements()
        {
            _flyoutView.ShouldBeVisible = false;

            _draggableView.IsDragEnabled = true;
            _draggableView.SnapType = SnapType.Down;
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(PricecheckerViewModel.PricecheckerResultViewModel))
            {
                if (_viewModel.PricecheckerResultViewModel is null)
                {
                    return;
                }

                // Only a non-null result hides the flyout and re-enables dragging that snaps
                // downward.
                EnableUIElements();
            }
            else if (e.PropertyName == nameof(PricecheckerViewModel.IsPriceCheckSucceededResultVisible))
            {
                _flyoutView.ShouldBeVisible = _viewModel.IsPriceCheckSucceededResultVisible;
                // The panel height follows ScanAreaHeight whenever the result flag changes.
                _draggableView.DesiredHeight = _viewModel.ScanAreaHeight;
            }
        }

        private void OnPriceChecked(object sender, PriceCheckedEventArgs args)
        {
            // The flyout appears through OnViewModelPropertyChanged if the view model raises
            // PropertyChanged for this flag.
            _viewModel.IsPriceCheckSucceededResultVisible = true;
        }

        private void OnEnableDrag(object sender, EventArgs e) =>
            _innerScrollView.IsEnabled = true;

        private void OnDisableDrag(object sender, EventArgs e) =>
            _innerScrollView.IsEnabled = false;

        private void OnDrag(object sender, DraggableEventArgs e)
        {
            var height = e.DragHeight;

            if (e.SnapType == SnapType.Up)
            {
                // When snapping up, a drag below half the screen keeps the current ScanAreaHeight,
                // and anything higher snaps to half. For example, with HalfScreenHeight 400, a
                // drag to 250 leaves the height unchanged and a drag to 500 becomes 400.
                if (height < _viewModel.HalfScreenHeight)
                {
                    height = _viewModel.ScanAreaHeight;
                }
                else
                {
                    height = _viewModel.HalfScreenHeight;
                }
            }
            else
            {
                // The left side reduces to height < UpperP. Dragging below it pauses scanning at
                // most 4 times, each followed by a queued restart, until the timer resets the
                // counter.
                if (height < _viewModel.HighlightedHeight - (_viewModel.HighlightedHeight - _viewModel.UpperP)
                    && _skipedFrame < 4)
                {
                    _zxingScannerView.IsScanning = false;
                    _skipedFrame++;
                    _lastSkipedFrameTime = DateTime.Now;

                    Device.BeginInvokeOnMainThread(ContinueScanning);
                }
            }

            // The resulting height is stored on every drag event, whichever branch ran.
            _viewModel.ScanAreaHeight = height;
        }

        private void ZXingScannerView_OnScanResult(ZXing.Result resultInfo)
        {
            var codeResult = resultInfo;
            if (codeResult is null || string.IsNullOrEmpty(codeResult.Text))
            {
                return;
            }

            var code = codeResult.Text;
            // For "Loyalty/<guid>/abc", Split gives three parts: the guid identifies the customer
            // and "abc" goes into BarcodeFound. A bad guid or a failed card lookup falls through
            // to the normal price-check path with the full text.
            if (code.StartsWith("Loyalty/"))
            {
                var parts = code.Split('/');
                if (parts.Length > 2 && Guid.TryParse(parts[1], out Guid customerId))
                {
                    var cardResult = (Application.Current as App).Container.Resolve<ICardService>().GetByCustomerId(customerId);
                    if (cardResult.IsSucceeded)
                    {
                        // The message payload pairs the action type with its instance.
                        var actionParams = new[] { typeof(BarcodeFound), new BarcodeFound(new OnScanResultEventArgs(cardResult.Result), parts[2]) };
                        Device.BeginInvokeOnMainThread(() => MessagingCenter.Send(this, MessageMarks.PerformAction, actionParams));
                        return;
                    }
                }
            }

            Device.BeginInvokeOnMainThread(() => ScanCompleted(code));
        }

        private void ZXingScannerView_SizeChanged(object sender, EventArgs e)
        {
            // The height is 0.6 of 90% of the width. A width of 300 gives 270, then 162.
            var precentage = _zxingScannerView.Width * 0.9;
            _zxingScannerView.HeightRequest = 0.6 * precentage;
        }

        private void ScanView_LayoutChanged(object sender, EventArgs e)
        {
            _viewModel.HighlightedHeight = _highlight.Height;
            _viewModel.HighlightedWidth = _highlight.Width;

            // A new layout resets the scan area to the highlight height, dropping any dragged
            // height. A draggable view 800 high gives a HalfScreenHeight of 400.
            _viewModel.ScanAreaHeight = _viewModel.HighlightedHeight;
            _viewModel.HalfScreenHeight = _draggableView.Height * 0.5;
        }

        /// <summary>
        /// Manual code entry is a view-model command run with no parameter.
        /// </summary>
        private void ScanBarButton_Tapped(object sender, ObjectSelectedEventArgs e) =>
            _viewModel.EnterFieldCodeCommand.Execute(null);

        [Obsolete]
        protected override void AbsoluteLayout_Updated()
        {
            // Copies the measured status bar and title sizes into the platform entry at index 1 of
            // each OnPlatform resource.
            base.AbsoluteLayout_Updated();

            (this.Resources["PictureWidth"] as Xamarin.Forms.OnPlatform<int>).Platforms[1].Value = statusBarView.Width;
            (this.Resources["PictureHeight"] as Xamarin.Forms.OnPlatform<int>).Platforms[1].Value = statusBarView.Height;

            (this.Resources["RandomThreshold"] as Xamarin.Forms.OnPlatform<int>).Platforms[1].Value = titleView.Height;
        }
    }
}
