/*
 * Code-behind for a DisposableView page whose constructor only builds the controls declared in its
 * compiled XAML.
 */
namespace Loyalty.Mobile.Views {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePasswordView : Loyalty.Mobile.Views.DisposableView {
        
        public ChangePasswordView() {
            this.InitializeComponent();
        }
    }
}
