/*
 * Defines a XAML-compiled view whose constructor builds its layout from the paired markup.
 */
using Loyalty.Mobile.ViewModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuysHistoryView : DisposableView
    {
        public BuysHistoryView()
        {
            // Elements named in the markup stay null until this call creates them.
            InitializeComponent();
        }
    }
}
