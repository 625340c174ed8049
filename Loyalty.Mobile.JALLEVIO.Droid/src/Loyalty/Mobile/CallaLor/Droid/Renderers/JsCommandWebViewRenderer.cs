using System;
using Android.Content;
using Android.Webkit;
using Java.Interop;
using Loyalty.Mobile.CallaLor.Droid.Renderers;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(JsCommandWebView), typeof(JsCommandWebViewRenderer))]
namespace Loyalty.Mobile.CallaLor.Droid.Renderers
{
    /// <summary>
    /// A web view whose page scripts reach the Forms element through the jsBridge interface, and
    /// whose JsWebView element sets the heart image of a category on the page.
    /// </summary>
    class JsCommandWebViewRenderer : CustomWebViewRenderer
    {
        private const string JavascriptInterfaceName = "jsBridge";

        /// <summary>
        /// The object the page's scripts call as jsBridge. It holds the renderer weakly, because the
        /// web view keeps it for as long as the page lives.
        /// </summary>
        private class JsBridge : Java.Lang.Object
        {
            private readonly WeakReference<JsCommandWebViewRenderer> _renderer;

            public JsBridge(JsCommandWebViewRenderer renderer)
            {
                _renderer = new WeakReference<JsCommandWebViewRenderer>(renderer);
            }

            /// <summary>
            /// Scripts call in on the web view's own thread, so the element gets the data on the
            /// main thread.
            /// </summary>
            [JavascriptInterface]
            [Export("invokeAction")]
            public void InvokeAction(string data)
            {
                if (_renderer.TryGetTarget(out var renderer) && renderer.Element is JsCommandWebView jsCommandWebView)
                    Device.BeginInvokeOnMainThread(() => jsCommandWebView.ExecuteCommand(data));
            }
        }

        private bool _disposed;

        public JsCommandWebViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            // The previous element is unhooked first so it keeps no handlers into this renderer.
            if (e.OldElement is JsCommandWebView oldWebView)
                OnDisposing(oldWebView);

            if (e.NewElement is JsCommandWebView jsCommandWebView)
            {
                Control?.AddJavascriptInterface(new JsBridge(this), JavascriptInterfaceName);
                if (jsCommandWebView is JsWebView jsWebView)
                    jsWebView.ToJsEvent += JsWebView_ToJsEvent;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against a second Dispose call unhooking the same handlers twice.
            if (_disposed)
                return;
            _disposed = true;

            if (Element is JsCommandWebView oldWebView)
                OnDisposing(oldWebView);

            base.Dispose(disposing);
        }

        private void OnDisposing(JsCommandWebView jsCommandWebView)
        {
            Control?.RemoveJavascriptInterface(JavascriptInterfaceName);
            if (jsCommandWebView is JsWebView jsWebView)
                jsWebView.ToJsEvent -= JsWebView_ToJsEvent;
        }

        /// <summary>Shows the category's new heart: its image on the page takes the image path plus the sign.</summary>
        private void JsWebView_ToJsEvent(object sender, CategorySignChangeEventArgs e)
        {
            var script = $"document.getElementById('favorite-{e.CategoryId}').src = '{((JsWebView) sender).ImagePath}{e.CategorySign}';";
            Control?.EvaluateJavascript(script, null);
        }
    }
}
