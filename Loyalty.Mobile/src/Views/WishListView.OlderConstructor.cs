/*
 * Loads the wish list screen's compiled XAML layout and binds it to a view model.
 */
using Loyalty.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WishListView : DisposableView
    {
        public WishListView()
        {
            InitializeComponent();
            // A new view model is created for each view instance.
            BindingContext = new WishListViewModel();
        }
    }
}
