/*
 * Loads the About screen's compiled XAML layout, then gives it a view model for its bindings.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views;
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
            // Each view instance creates its own view model.
            BindingContext = new AboutViewModel();
        }
    }
}
