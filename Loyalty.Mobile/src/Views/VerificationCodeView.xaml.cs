/*
 * Code-behind for a reusable content view whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerificationCodeView : ContentView
    {
        public VerificationCodeView()
        {
            // Builds the XAML-declared children; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
