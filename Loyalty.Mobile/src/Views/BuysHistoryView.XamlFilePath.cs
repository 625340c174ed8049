using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlFilePath("Views/BuysHistoryView.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BuysHistoryView : DisposableView {}
}
