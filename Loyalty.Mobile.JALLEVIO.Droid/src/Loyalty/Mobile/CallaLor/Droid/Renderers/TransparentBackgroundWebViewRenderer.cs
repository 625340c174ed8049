/*
 * Makes the Android web view transparent and turns touches and scrolling in a top band of its
 * content into element calls and property updates. The band's height comes from the element's
 * OffsetHeightChanged in device-independent units and is kept in pixels. Taps and swipes inside
 * the band go to AccessAreaPressedCommand and Swiped, and every scroll writes the offset in
 * device-independent units to CurrentOfferOffsetProperty. Each scroll also restarts a polling wait
 * that finishes once ScrollY stops changing. If the view then rests inside the band with no finger
 * down, it animates back to the top. API 23 and later use the ScrollChange event, and older
 * versions use a ViewTreeObserver listener that raises equivalent events.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Loyalty.Mobile.CallaLor.Droid.Renderers;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Graphics.Drawables;

[assembly: ExportRenderer(typeof(TransparentBackgroundWebView), typeof(TransparentBackgroundWebViewRenderer))]
namespace Loyalty.Mobile.CallaLor.Droid.Renderers
{
    class TransparentBackgroundWebViewRenderer : CustomWebViewRenderer
    {
        /// <summary>
        /// Scroll handling for versions below API 23, doing the same work as ScrollChanged but
        /// reporting start and end through events that the renderer subscribes to.
        /// </summary>
        private class OnScrollChangedListener : Java.Lang.Object, ViewTreeObserver.IOnScrollChangedListener
        {
            private TransparentBackgroundWebView _transparentBackgroundWebView;
            private Android.Webkit.WebView _webView;
            /// <summary>
            /// Screen density in pixels per device-independent unit; with density 3, a ScrollY of
            /// 300 px is published as 100.
            /// </summary>
            private double _ratio;
            private CancellationTokenSource _cts;
            /// <summary>
            /// Awaited after each scroll change to detect settling; the renderer passes its own
            /// polling method here.
            /// </summary>
            private Func<CancellationToken, Task> _waitForScrollAnimationYEnds;

            public event EventHandler _onScrollYAnimationStarted;
            public event EventHandler _onScrollYAnimationEnded;

            public OnScrollChangedListener(TransparentBackgroundWebView transparentBackgroundWebView, Android.Webkit.WebView webView,
                Func<CancellationToken, Task> waitForScrollAnimationYEnds, double ratio)
            {
                _transparentBackgroundWebView = transparentBackgroundWebView;
                _waitForScrollAnimationYEnds = waitForScrollAnimationYEnds;
                _webView = webView;
                _ratio = ratio;
            }

            /// <summary>
            /// Every callback cancels the pending wait and starts a new one, so the ended event
            /// fires only after the last scroll change, once the position has stopped moving.
            /// </summary>
            public void OnScrollChanged()
            {
                _onScrollYAnimationStarted?.Invoke(this, EventArgs.Empty);
                _transparentBackgroundWebView?.SetValue(TransparentBackgroundWebView.CurrentOfferOffsetProperty,
                    (int) (_webView.ScrollY / _ratio));

                _cts?.Cancel();
                _cts = new CancellationTokenSource();
                WaitForScrollAnimationEnds(_cts.Token).SuppressWarning();
            }

            /// <summary>
            /// The wait returns normally when cancelled rather than throwing, so the token must be
            /// checked again before raising the ended event.
            /// </summary>
            private async Task WaitForScrollAnimationEnds(CancellationToken token)
            {
                await _waitForScrollAnimationYEnds(token);
                if (token.IsCancellationRequested)
                    return;
                _onScrollYAnimationEnded?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Tap tolerance in raw pixels: if the finger lifts less than 10 px from where it went down
        /// on both axes, the touch counts as a press.
        /// </summary>
        private int _touchEpsilon = 10;
        private float _startEventX;
        private float _runningX;
        private float _startEventY;
        private float _runningY;
        /// <summary>
        /// Band height in pixels; it stays 0 until OffsetHeightChanged arrives, and while it is 0
        /// no touch is inside the band and no snap-back happens.
        /// </summary>
        private double _pickerHeight;
        private TransparentBackgroundWebView _transparentBackgroundWebView;
        private double _ratio;
        /// <summary>
        /// True while a finger is down; it suppresses the snap-back when a scroll ends under the
        /// finger.
        /// </summary>
        private bool _isManuallyScrolling = false;
        private bool _isScrolling = false;
        private CancellationTokenSource _cts;
        private OnScrollChangedListener _scrollChangedListener;
        private bool _disposed;

        public TransparentBackgroundWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(
            ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            // The old element is detached first so that handlers do not pile up when the renderer
            // is reused for a new element.
            if (e.OldElement is TransparentBackgroundWebView oldWebView)
                OnDisposing(oldWebView);

            if (e.NewElement is TransparentBackgroundWebView transparentBackgroundWebView)
            {
                // The system display density is used, so every conversion between pixels and
                // device-independent units in this class uses this one ratio.
                var displayMetrics = Android.Content.Res.Resources.System.DisplayMetrics;
                _ratio = displayMetrics.Density;

                if (Control != null)
                {
                    Control.SetBackgroundColor(Android.Graphics.Color.Transparent);
                    Control.Touch += WebViewRendererOnTouch;
                    if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                        Control.ScrollChange += ScrollChanged;
                    else
                    {
                        _scrollChangedListener = new OnScrollChangedListener(transparentBackgroundWebView, Control,
                            WaitForScrollAnimationEnds, _ratio);

                        _scrollChangedListener._onScrollYAnimationStarted +=
                            ScrollChangedListener_OnScrollYAnimationStarted;
                        _scrollChangedListener._onScrollYAnimationEnded += ScrollChangedListener_OnScrollYAnimationEnded;
                        Control.ViewTreeObserver.AddOnScrollChangedListener(_scrollChangedListener);
                    }
                }

                _transparentBackgroundWebView = transparentBackgroundWebView;
                _transparentBackgroundWebView.OffsetHeightChanged += TransparentBackgroundWebView_OffsetHeightChanged;
            }
        }

        /// <summary>
        /// The _disposed flag makes sure OnDisposing runs at most once, even when Dispose is called
        /// more than once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            _disposed = true;

            if (Element is TransparentBackgroundWebView oldWebView)
                OnDisposing(oldWebView);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Removes exactly what OnElementChanged attached, taking the same API-level branch, and
        /// drops the element reference.
        /// </summary>
        private void OnDisposing(TransparentBackgroundWebView transparentBackgroundWebView)
        {
            if (Control != null)
            {
                Control.SetWebViewClient(null);
                Control.Touch -= WebViewRendererOnTouch;
                if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                    Control.ScrollChange -= ScrollChanged;
                else if (_scrollChangedListener != null)
                {
                    _scrollChangedListener._onScrollYAnimationStarted -=
                        ScrollChangedListener_OnScrollYAnimationStarted;
                    _scrollChangedListener._onScrollYAnimationEnded -= ScrollChangedListener_OnScrollYAnimationEnded;
                    Control.ViewTreeObserver.RemoveOnScrollChangedListener(_scrollChangedListener);
                }
            }

            transparentBackgroundWebView.OffsetHeightChanged -= TransparentBackgroundWebView_OffsetHeightChanged;
            _transparentBackgroundWebView = null;
        }

        private void ScrollChangedListener_OnScrollYAnimationStarted(object sender, EventArgs e)
            => _isScrolling = true;

        /// <summary>
        /// Example: with a band of 300 px, a ScrollY of 120 animates to 0 over 150 ms, while a
        /// ScrollY of 300 stays where it is.
        /// </summary>
        private void ScrollChangedListener_OnScrollYAnimationEnded(object sender, EventArgs e)
        {
            _isScrolling = false;
            if (Control.ScrollY >= _pickerHeight || _isManuallyScrolling)
                return;
            ObjectAnimator.OfInt(Control, "ScrollY", 0).SetDuration(150).Start();
        }

        private void TransparentBackgroundWebView_OffsetHeightChanged(object sender, EventArgs e)
        {
            if (e is not CommonArgs<double> commonArgs)
                return;
            // Converts device-independent units to pixels, so a value of 100 at density 2.75 gives
            // 275 px.
            _pickerHeight = commonArgs.Value * _ratio;
        }

        private void WebViewRendererOnTouch(object sender, Android.Views.View.TouchEventArgs e)
        {
            var scrollY = Control.ScrollY;
            // A touch is in the band only when the view is scrolled less than the band and the
            // touch's content position (touch Y plus ScrollY) is also inside it. With a band of
            // 300, ScrollY 100 and touch Y 150, the position is 250, which is inside; at touch Y
            // 250 the position is 350, which is outside.
            var inDotArea = scrollY < _pickerHeight &&
                            e.Event.GetY() + scrollY < _pickerHeight;

            switch (e.Event.Action)
            {
                // _isScrolling is cleared on Down so the snap-back on Up is not blocked by a
                // scroll that the finger has just stopped.
                case MotionEventActions.Down:
                    _isManuallyScrolling = true;
                    _isScrolling = false;
                    if (inDotArea)
                    {
                        _runningX = _startEventX = e.Event.GetX();
                        _runningY = _startEventY = e.Event.GetY();
                    }

                    break;
                case MotionEventActions.Move:
                    if (inDotArea)
                    {
                        // Offsets are measured from the last Move position, so Swiped receives
                        // pixel deltas for each step, while the start point is passed in
                        // device-independent units.
                        var offsetX = e.Event.GetX() - _runningX;
                        var offsetY = e.Event.GetY() - _runningY;
                        _transparentBackgroundWebView.Swiped(
                            new Point(_startEventX / _ratio, _startEventY / _ratio), offsetX,
                            offsetY);
                        _runningX += offsetX;
                        _runningY += offsetY;
                    }

                    break;
                // After the tap check, the start point is reset, and the view snaps to the top if
                // it rests inside the band and no scroll is still settling.
                case MotionEventActions.Up:
                    _isManuallyScrolling = false;

                    if (inDotArea)
                        if (Math.Abs(e.Event.GetX() - _startEventX) < _touchEpsilon &&
                            Math.Abs(e.Event.GetY() - _startEventY) < _touchEpsilon)
                            _transparentBackgroundWebView?.AccessAreaPressedCommand?.Execute(
                                new Point(_startEventX / _ratio, _startEventY / _ratio));

                    _startEventX = _startEventY = 0;
                    if (Control.ScrollY < _pickerHeight && !_isScrolling)
                        ObjectAnimator.OfInt(Control, "ScrollY", 0).SetDuration(150).Start();
                    break;
            }

            // Leaving the event unhandled lets the WebView still scroll and respond to the same
            // touch.
            e.Handled = false;
        }

        /// <summary>
        /// The API 23 and later counterpart of OnScrollChangedListener.OnScrollChanged, calling the
        /// renderer's handlers directly.
        /// </summary>
        private void ScrollChanged(object sender, Android.Views.View.ScrollChangeEventArgs args)
        {
            ScrollChangedListener_OnScrollYAnimationStarted(null, null);
            _transparentBackgroundWebView?.SetValue(TransparentBackgroundWebView.CurrentOfferOffsetProperty,
                (int) (args.ScrollY / _ratio));

            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            HandleScrollYAnimationEnded(_cts.Token).SuppressWarning();
        }

        private async Task HandleScrollYAnimationEnded(CancellationToken token)
        {
            await WaitForScrollAnimationEnds(token);
            if (token.IsCancellationRequested)
                return;
            ScrollChangedListener_OnScrollYAnimationEnded(null, null);
        }

        /// <summary>
        /// Samples ScrollY every 100 ms until two reads match. Because prevScrollY starts at 0, a
        /// view already at the top returns at once. Example: reads of 400, then 420, then 420
        /// finish after two delays.
        /// </summary>
        private async Task WaitForScrollAnimationEnds(CancellationToken token)
        {
            var prevScrollY = 0;
            while (prevScrollY != Control.ScrollY)
            {
                if (token.IsCancellationRequested)
                    break;
                prevScrollY = Control.ScrollY;
                await Task.Delay(100);
                if (token.IsCancellationRequested)
                    break;
            }
        }
    }
}
