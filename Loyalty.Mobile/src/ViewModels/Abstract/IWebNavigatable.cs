/*
 * Exposes a Xamarin.Forms WebViewSource for a web view to show.
 */
using Xamarin.Forms;

namespace Loyalty.Mobile.ViewModels.Abstract
{
    public interface IWebNavigatable
    {
        WebViewSource Source { get; }
    }
}
