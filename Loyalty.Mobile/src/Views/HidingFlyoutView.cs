/*
 * Makes a flyout hide itself a set time after it is shown. After each show request, a countdown
 * with a cancellable token starts. The show and hide commands, created in the constructor, set
 * ShouldBeVisible directly and cancel the current countdown. A cancelled countdown restarts if the
 * flyout is still visible and ends otherwise.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Loyalty.Mobile.ViewModels.Extensions;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
    public class HidingFlyoutView : FlyoutView
    {
        public static readonly BindableProperty ShowCommandProperty = BindableProperty.Create("ShowCommand", typeof(ICommand), typeof(HidingFlyoutView), null, BindingMode.OneWay, null, null, null, null, null);

        public static readonly BindableProperty HideCommandProperty = BindableProperty.Create("HideCommand", typeof(ICommand), typeof(HidingFlyoutView), null, BindingMode.OneWay, null, null, null, null);

        /// <summary>
        /// Replaced each time a countdown starts, so the commands always cancel the newest one.
        /// </summary>
        private CancellationTokenSource _waitingForHideCancellationTokenSource;

        public ICommand ShowCommand
        {
            get => (ICommand) GetValue(ShowCommandProperty);
            set => SetValue(ShowCommandProperty, value);
        }

        public ICommand HideCommand
        {
            get => (ICommand) GetValue(HideCommandProperty);
            set => SetValue(HideCommandProperty, value);
        }

        public HidingFlyoutView()
        {
            SetValue(ShowCommandProperty, new Command( x =>
            {
                _waitingForHideCancellationTokenSource?.Cancel();
                // Cancelling first makes the pending countdown's catch block restart it while the
                // flyout stays visible, which extends the display time.
                SetValue(ShouldBeVisibleProperty, true);
            }));
            SetValue(HideCommandProperty, new Command(x =>
            {
                // Visibility is cleared before cancelling so the cancelled countdown sees
                // ShouldBeVisible as not true and stops instead of restarting.
                SetValue(ShouldBeVisibleProperty, false);
                _waitingForHideCancellationTokenSource?.Cancel();
            }));
        }

        protected override void OnShowRequest()
        {
            base.OnShowRequest();

            // The countdown runs without being awaited, so the show request returns at once.
            HideWithDelayAsync().SuppressWarning();
        }

        private async Task HideWithDelayAsync()
        {
            _waitingForHideCancellationTokenSource = new CancellationTokenSource();
            try
            {
                // With a value of 3, the flyout hides 3 seconds after the countdown starts unless
                // the countdown is cancelled.
                await Task.Delay(TimeSpan.FromSeconds(Constants.cFlyoutShowTimeSec), _waitingForHideCancellationTokenSource.Token);
                SetValue(ShouldBeVisibleProperty, false);
            }
            catch
            {
                // Any exception lands here, not only cancellation; a null or false ShouldBeVisible
                // ends the loop.
                if (ShouldBeVisible != true) return;
                await HideWithDelayAsync().ConfigureAwait(false);
            }
        }

        public override void Dispose()
        {
            // Clearing both values and bindings releases the command instances created in the
            // constructor.
            SetValue(ShowCommandProperty, null);
            RemoveBinding(ShowCommandProperty);
            SetValue(HideCommandProperty, null);
            RemoveBinding(HideCommandProperty);

            base.Dispose();
        }
    }
}
