/*
 * Code-behind for a XAML-compiled content view; its constructor only loads the markup through
 * InitializeComponent.
 */
namespace Loyalty.Mobile.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmptyView : ContentView
    {
        public EmptyView()
        {
            InitializeComponent();
        }
    }
}
