/*
 * Extends the Forms web view so that each link is routed by its scheme and by two switches: the
 * customer provider's redirect flag and ShowReferencesInSeparateView. On platforms other than iOS,
 * the Navigating handler first decides whether the view's own load is cancelled. It then passes
 * the URL to HandleNavigationAsync. That method opens the system browser, pushes a separate
 * reference view, or shows an alert. Dispose removes the bindings and detaches the handler.
 */
using System;
using Loyalty.Mobile.Providers;
using Xamarin.Forms;
using Xamarin.Essentials;
using Loyalty.Mobile.Resources;
using System.Threading.Tasks;
using Loyalty.Mobile.Views.Infrastructure;
using WebView = Xamarin.Forms.WebView;

namespace Loyalty.Mobile.Views
{
    public class CustomWebView : WebView, IDisposable
    {
        // ReSharper disable once InconsistentNaming
        public static readonly BindableProperty iOSMaxZoomScaleProperty =
            BindableProperty.Create(nameof(iOSMaxZoomScale), typeof(int), typeof(CustomWebView), 1);

        public int iOSMaxZoomScale
        {
            get => (int) GetValue(iOSMaxZoomScaleProperty);
            set => SetValue(iOSMaxZoomScaleProperty, value);
        }

        public static readonly BindableProperty CustomerProviderProperty =
            BindableProperty.Create(nameof(CustomerProvider), typeof(ICustomerProvider), typeof(CustomWebView), default(ICustomerProvider));

        /// <summary>
        /// Optional. When it is null, the redirect-to-native-browser rule counts as off, both in
        /// HandleNavigationAsync and in the Navigating handler.
        /// </summary>
        public ICustomerProvider CustomerProvider
        {
            get => (ICustomerProvider) GetValue(CustomerProviderProperty);
            set => SetValue(CustomerProviderProperty, value);
        }

        public bool ShowReferencesInSeparateView { get; set; }

        public CustomWebView()
        {
            // On iOS the handler is never attached, so HandleNavigationAsync runs there only when
            // it is called directly.
            if (Device.RuntimePlatform.Equals(Device.iOS))
            {
                return;
            }

            Navigating += CustomWebView_Navigating;
        }

        public async Task<bool> HandleNavigationAsync(string url)
        {
            bool canOpen = await Launcher.CanOpenAsync(url);
            bool isHttp = url.StartsWith(@"http");

            if ((CustomerProvider != null && CustomerProvider.ShouldRedirectHttpRequestsToNativeWebBrowser) ||
                !isHttp && canOpen)
            {
                await Browser.OpenAsync(url).ConfigureAwait(false);
                return true;
            }

            if (ShowReferencesInSeparateView && isHttp)
            {
                // Opens the link in a new view pushed over the current page instead of loading it
                // in this one.
                ViewNavigation.Instance.NavigateOver(new WebReferenceView(CustomerProvider, url));
                return true;
            }

            if (!isHttp && !canOpen)
            {
                // A non-http URL that no app can open only produces a warning, and nothing is
                // opened.
                ViewNavigation.Instance.DisplayAlert(
                    AppResources.Warning, 
                    AppResources.ReferenceIsNotSupport,
                    AppResources.Ok);

                return true;
            }

            return false;
        }

        private async void CustomWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Cancels the web view's own load, before any await, when the link will be handled elsewhere.
            bool isHttp = e.Url.StartsWith(@"http");
            // Cancels every non-http URL, plus the http cases caught by the first two branches of
            // HandleNavigationAsync, so the view itself loads only the http URLs for which that
            // method returns false.
            e.Cancel = !isHttp || ShowReferencesInSeparateView ||
                       (CustomerProvider != null && CustomerProvider.ShouldRedirectHttpRequestsToNativeWebBrowser);
            await HandleNavigationAsync(e.Url);
        }

        public virtual void Dispose()
        {
            RemoveBinding(iOSMaxZoomScaleProperty);
            RemoveBinding(SourceProperty);
            // Removing the handler is harmless on iOS, where it was never attached.
            Navigating -= CustomWebView_Navigating;
            UnapplyBindings();
        }
    }
}
