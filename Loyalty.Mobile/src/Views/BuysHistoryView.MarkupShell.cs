using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Loyalty.Mobile.ViewModels;
using Xamarin.CommunityToolkit.Markup;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuysHistoryView : DisposableView
    {
    }
}
