using Loyalty.Mobile.Helpers;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Selectors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuysHistoryView : DisposableView
    {
    }
}
