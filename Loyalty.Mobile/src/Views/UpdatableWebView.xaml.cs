/*
 * Shows a web page inside a pull-to-refresh layout, with a back arrow that navigates backward. On
 * Android only, the layout's enabled state follows the binding context's IsPullToRefreshEnabled.
 * Dispose detaches the web view and layout bindings on the main thread before base cleanup runs.
 */
using System;
using Loyalty.Mobile.Views.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdatableWebView : DisposableView
    {
        public UpdatableWebView()
        {
            InitializeComponent();

            if (Device.RuntimePlatform.Equals("Android"))
            {
                // Binds the layout's own IsEnabled, separate from its pull-to-refresh property, so
                // on Android the whole layout is enabled or disabled with that value.
                WebPagePullToRefreshLayout.SetBinding(IsEnabledProperty, 
                    new Binding("IsPullToRefreshEnabled"));
            }
        }

        private void BackArrow_Tapped(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before navigation finishes.
            ViewNavigation.Instance.BackwardAsync();
        }

        public override void Dispose()
        {
            // The removals are only queued on the main thread, so they may run after base.Dispose
            // has already returned.
            Device.BeginInvokeOnMainThread(() =>
            {
                WebView.RemoveBinding(WebView.SourceProperty);
                WebPagePullToRefreshLayout.RemoveBinding(IsEnabledProperty);
                WebPagePullToRefreshLayout.RemoveBinding(Refractored.XamForms.PullToRefresh.PullToRefreshLayout.RefreshCommandProperty);
                WebPagePullToRefreshLayout.RemoveBinding(Refractored.XamForms.PullToRefresh.PullToRefreshLayout.IsRefreshingProperty);
                WebPagePullToRefreshLayout.RemoveBinding(Refractored.XamForms.PullToRefresh.PullToRefreshLayout.IsPullToRefreshEnabledProperty);
            });

            base.Dispose();
        }
    }
}
