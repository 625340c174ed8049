/*
 * Stands in for the Xamarin.Forms platform so views can be created in unit tests without a device.
 * Work meant for the main thread runs inline on the caller, named and native sizes are fixed
 * values, and timers come from System.Threading.Timer. Install sets Device.PlatformServices once
 * per process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Loyalty.Mobile.Tests
{
    /// <summary>
    /// The least Xamarin.Forms needs to create views in tests: the calling thread counts as the
    /// main thread, and the animation ticker signals from a timer.
    /// </summary>
    internal class TestPlatformServices : IPlatformServices
    {
        /// <summary>
        /// Lazy runs the assignment only once, even when several tests call Install, concurrently
        /// or not.
        /// </summary>
        private static readonly Lazy<bool> Installed = new Lazy<bool>(() =>
        {
            Device.PlatformServices = new TestPlatformServices();
            return true;
        });

        public static void Install() => _ = Installed.Value;

        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        /// <summary>
        /// Runs synchronously, so code that waits on a main-thread callback sees its effects at
        /// once.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => new TimerTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => input;
        public string GetMD5Hash(string input) => input;
        public Color GetNamedColor(string name) => Color.Default;
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(new MemoryStream());
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) { }
        public void QuitApplication() { }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            // Fires every interval until the callback returns false, and then the timer disposes
            // itself.
            timer = new Timer(_ => { if (!callback()) timer.Dispose(); }, null, interval, interval);
        }

        private class TimerTicker : Ticker
        {
            private Timer _timer;
            /// <summary>
            /// Signals every 16 ms from the start, about 60 frames a second.
            /// </summary>
            protected override void EnableTimer() => _timer = new Timer(_ => SendSignals(), null, 0, 16);
            /// <summary>
            /// Null-conditional because disabling can come before any enable.
            /// </summary>
            protected override void DisableTimer() => _timer?.Dispose();
        }
    }
}
