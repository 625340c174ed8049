/*
 * Compiled XAML coupons page whose Dispose empties the triggers of its named child views and
 * disposes each of them before running the base view's disposal.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Actions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CouponsView : DisposableView
    {
        public CouponsView()
        {
            InitializeComponent();
        }

        public override void Dispose()
        {
            JsCommandWebView.Dispose();
            // Each indicator and splash view has its triggers cleared before its own Dispose call.
            ModernActivityIndicatorView.Triggers.Clear();
            ModernActivityIndicatorView.Dispose();
            ModernEmptySplashView.Triggers.Clear();
            ModernEmptySplashView.Dispose();
            
            // Base disposal runs last, after every named child view has been disposed.
            base.Dispose();
        }
    }
}
