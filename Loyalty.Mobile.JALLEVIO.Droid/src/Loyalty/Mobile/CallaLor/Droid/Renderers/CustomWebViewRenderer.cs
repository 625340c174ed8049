using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace Loyalty.Mobile.CallaLor.Droid.Renderers
{
    /// <summary>
    /// The web view renderer the brand's web view renderers derive from.
    /// </summary>
    class CustomWebViewRenderer : WebViewRenderer
    {
        public CustomWebViewRenderer(Context context) : base(context)
        {
        }
    }
}
