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
            ModerActivityIndicatorView.Triggers.Clear();
            ModerActivityIndicatorView.Dispose();
            ModernEmptySplashView.Triggers.Clear();
            ModernEmptySplashView.Dispose();
            
            base.Dispose();
        }
    }
}
