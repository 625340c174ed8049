using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Loyalty.Mobile.FrontendHacks;
using Loyalty.Mobile.BusinessService;
using Loyalty.Mobile.DataLayer;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuysHistoryView : DisposableView
    {
    }
}
