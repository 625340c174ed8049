/*
 * A compiled XAML page whose Dispose releases its web view from markup, then clears that reference
 * before running the base disposal.
 */
using Loyalty.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiftView : DisposableView
    {
        public GiftView()
        {
            InitializeComponent();
        }

        public override void Dispose()
        {
            CustomWebView.Dispose();
            // Later access through this field finds null, not a disposed control.
            CustomWebView = null;
            base.Dispose();
        }
    }
}
