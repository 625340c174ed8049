/*
 * Base for pages that show web content. It exposes a WebViewSource, a reachability flag and a
 * command that goes back one page, and it subscribes to connectivity events in its constructor.
 * Each event calls the subclass's SetReachableAsync, guarded by _concurrentBlocker so that only
 * one check starts at a time.
 */
using Loyalty.Mobile.Views.Infrastructure;
using Plugin.Connectivity.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public abstract class WebNavigatableProperty : ExecutableViewModel, IWebNavigatable
    {
        #region Fields

        protected IViewNavigation _viewNavigation;

        protected int _concurrentBlocker;

        #endregion

        public WebNavigatableProperty(IViewNavigation viewNavigation)
        {
            GoBackCommand = new Command(async (x) => await GoBackButtonCommandHandlerAsync(x).ConfigureAwait(false));

            _viewNavigation = viewNavigation;

            _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
            _connectivity.ConnectivityTypeChanged += Connectivity_ConnectivityTypeChanged;
        }

        #region Bindings

        public ICommand GoBackCommand { get; }

        public virtual bool IsPullToRefreshEnabled { get; }

        private WebViewSource _source;
        public WebViewSource Source
        {
            get => _source;
            protected set => SetProperty(ref _source, value);
        }

        private bool _isReachable;
        public bool IsReachable
        {
            get => _isReachable;
            protected set => SetProperty(ref _isReachable, value);
        }

        #endregion

        protected virtual async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Exchange sets the flag to 1 and returns the old value; a nonzero result means a
            // check is already running, so this event is dropped. The flag is cleared only after
            // the awaited check completes.
            if (Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
            {
                return;
            }

            await SetReachableAsync().ConfigureAwait(false);

            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }

        protected virtual void Connectivity_ConnectivityTypeChanged(object sender, ConnectivityTypeChangedEventArgs e)
        {
            // Type changes that leave the device disconnected are ignored.
            if (!e.IsConnected || Interlocked.Exchange(ref _concurrentBlocker, 1) != 0)
            {
                return;
            }

            SetReachableAsync().ConfigureAwait(false);
            Interlocked.Exchange(ref _concurrentBlocker, 0);
        }

        protected abstract Task<string> SetReachableAsync();

        #region API methods

        /// <summary>
        /// Pops exactly one page from navigation.
        /// </summary>
        private Task GoBackButtonCommandHandlerAsync(object b)
        {
            return _viewNavigation.BackwardAsync(1);
        }
        #endregion
    }
}
