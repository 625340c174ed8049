/*
 * Shows the content of a push notification in a web view. SetPushAsync picks the chapter service
 * whose Chapter matches the push, fetches the item by Id, and turns its header and HTML into Title
 * and Source. When no chapter matches or the fetch fails, a splash with fixed texts is shown
 * instead. When the device is offline, the load is stored in _onConnectedDelayAction and run once
 * from the ConnectivityChanged handler, which detaches itself first; Reset also detaches that
 * handler. LoadingIsCompletedAsync is a hook that derived view models override to react after each
 * attempt.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Loyalty.Mobile.Views.Infrastructure;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels
{
    public class PushNotificationViewModel : ExecutableViewModel
    {
        protected IViewNavigation _viewNavigation;
        protected ILoyaltyCredentialsProvider _loyaltyConnectionProvider;
        private IEnumerable<IChapterService> _chapters;
        /// <summary>
        /// Holds the push most recently passed to SetPushAsync, written even when its chapter is
        /// unknown or the device is offline.
        /// </summary>
        protected (string Chapter, long Id) _lasAppliedPushData;
        /// <summary>
        /// Guards against attaching Connectivity_ConnectivityChanged more than once; it is set on
        /// subscribe and cleared wherever the handler is detached.
        /// </summary>
        protected bool _isConnetionChangedSubscribed;
        protected Action _onConnectedDelayAction;
        /// <summary>
        /// Reset to 0 with Interlocked.Exchange after each load attempt finishes.
        /// </summary>
        protected int _concurrentBlocker;

        private WebViewSource _source;
        private bool _isLoading;
        private bool _isLoadingBackgroundVisible;
        private bool _isSplashVisible;
        private string _splashHeader;
        private string _splashDescription;
        private string _title;

        public virtual bool IsDisplayingFirstly { get; protected set; }
        public ICustomerProvider CustomerProvider { get; }
        public WebViewSource Source { get => _source; set => SetProperty(ref _source, value); }
        public string CommandButtonCaption { get; }
        public string Title { get => _title; private set => SetProperty(ref _title, value); }

        public virtual bool IsLoading
        {
            get => _isLoading;
            protected set => SetProperty(ref _isLoading, value);
        }

        public virtual bool IsLoadingBackgroundVisible
        {
            get => _isLoadingBackgroundVisible;
            protected set => SetProperty(ref _isLoadingBackgroundVisible, value);
        }

        public virtual bool IsSplashVisible { get => _isSplashVisible; set => SetProperty(ref _isSplashVisible, value); }
        public virtual string SplashHeader { get => _splashHeader; set => SetProperty(ref _splashHeader, value); }
        public virtual string SplashDescription { get => _splashDescription; set => SetProperty(ref _splashDescription, value); }

        public PushNotificationViewModel(IEnumerable<IChapterService> chapters, IViewNavigation viewNavigation, ICustomerProvider customerProvider, ILoyaltyCredentialsProvider loyaltyConnectionProvider)
        {
            _viewNavigation = viewNavigation;
            _loyaltyConnectionProvider = loyaltyConnectionProvider;
            _chapters = chapters;
            Title = Resources.AppResources.Announcement;
            CommandButtonCaption = Resources.AppResources.Continue;
            CustomerProvider = customerProvider;
            CanExecute = true;
            IsDisplayingFirstly = false;
        }

        public virtual async Task SetPushAsync((string Chapter, long Id) pushData)
        {
            Title = Resources.AppResources.Announcement;
            _lasAppliedPushData = pushData;

            // Chapter names are compared with string.Equals, so the match is ordinal and
            // case-sensitive; the first matching service wins, and a null pushData.Chapter finds
            // none.
            var chapter = _chapters.FirstOrDefault(x => x.Chapter.Equals(pushData.Chapter));

            if (chapter == null)
            {
                SetSplash(Resources.AppResources.PushNotificationViewModelSplashHeader, Resources.AppResources.PushNotificationViewModelSplashDescription);
                return;
            }

            if (!_connectivity.IsConnected)
            {
                // Repeated offline calls subscribe only once, while each call replaces
                // _onConnectedDelayAction, so only the latest push is loaded when the connection
                // returns.
                if (!_isConnetionChangedSubscribed)
                {
                    _connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    _isConnetionChangedSubscribed = true;
                }

                _onConnectedDelayAction = new Action(async () =>
                {
                    await LoadAsync().ConfigureAwait(false);

                    Interlocked.Exchange(ref _concurrentBlocker, 0);
                });

                _viewNavigation.DisplayAlert(Resources.AppResources.InternetConnectionIsLost, Resources.AppResources.InternetConnectionLostDescription, Resources.AppResources.Ok);

                // The hook runs here right away even though nothing was loaded, and it runs again
                // after the deferred load.
                await LoadingIsCompletedAsync().ConfigureAwait(false);

                return;
            }

            SetIsLoading(true);

            await LoadAsync().ConfigureAwait(false);

            Interlocked.Exchange(ref _concurrentBlocker, 0);

            // Local function shared by the immediate and deferred paths; it captures chapter and
            // pushData, so the deferred load uses the values from the call that scheduled it.
            async Task LoadAsync()
            {
                await CommonFuncExtentions.WithTryAsync(
                    () => chapter.GetContent(pushData.Id),
                    data =>
                    {
                        Title = data.Header;
                        Source = new HtmlWebViewSource
                        {
                            Html = data.Content
                        };

                        // IsLoading is cleared only on success; the error callback just shows the
                        // splash.
                        SetIsLoading(false);
                        IsSplashVisible = false;
                    },
                    ex => SetSplash(Resources.AppResources.PushNotificationViewModelSplashHeader, Resources.AppResources.PushNotificationViewModelSplashDescription));

                await LoadingIsCompletedAsync().ConfigureAwait(false);
            }
        }

        public void Reset()
        {
            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _isConnetionChangedSubscribed = false;
        }

        protected virtual Task LoadingIsCompletedAsync() => Task.CompletedTask;
        protected void Connectivity_ConnectivityChanged(object sender, Plugin.Connectivity.Abstractions.ConnectivityChangedEventArgs e)
        {
            // Disconnect notifications are ignored and keep the handler attached, so it waits for
            // the next change to a connected state.
            if (!e.IsConnected)
            {
                return;
            }

            // The handler detaches before running the deferred load, so a further connectivity
            // change cannot start a second load.
            _connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
            _isConnetionChangedSubscribed = false;

            SetIsLoading(true);
            IsSplashVisible = false;
            _onConnectedDelayAction?.Invoke();
        }

        /// <summary>
        /// The command button returns to the previous page by going back one step.
        /// </summary>
        protected override Task CommandHandlerAsync(object _) => _viewNavigation.BackwardAsync(1);

        protected virtual void SetIsLoading(bool loading) => IsLoading = loading;
        protected virtual void SetSplash(string header, string description)
        {
            SplashHeader = header;
            SplashDescription = description;
            IsSplashVisible = true;
        }
    }
}
