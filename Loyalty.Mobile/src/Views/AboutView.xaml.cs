/*
 * Releases this XAML-compiled view's resources on disposal: it unsets the web view's source and
 * strips triggers from two child views before disposing them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutView : DisposableView
    {
        public AboutView()
        {
            InitializeComponent();
        }

        public override void Dispose()
        {
            WebView.Source = null;
            ModernEmptySplashView.Triggers.Clear();
            ModernEmptySplashView.Dispose();
            ModernActivityIndicatorView.Triggers.Clear();
            ModernActivityIndicatorView.Dispose();
            // Base cleanup runs only after the child views are released.
            base.Dispose();
        }
    }
}
