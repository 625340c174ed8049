/*
 * Shows the page at a given URL in a web view. Tapping the close image starts backward navigation
 * and then disposes that web view.
 */
using System;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Views.Infrastructure;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class WebReferenceView : ContentView
{
    public ICustomerProvider CustomerProvider { get; }

    public WebReferenceView(ICustomerProvider customerProvider, string url)
    {
        CustomerProvider = customerProvider;
        // InitializeComponent creates the XAML-declared CustomWebView, so it must run before the
        // source is set.
        InitializeComponent();

        CustomWebView.Source = new UrlWebViewSource
        {
            Url = url,
        };
    }

    private void CloseImage_Tapped(object sender, EventArgs e)
    {
        ViewNavigation.Instance.BackwardAsync();
        // BackwardAsync is not awaited, so disposal runs as soon as navigation starts.
        CustomWebView.Dispose();
    }
}
