using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Loyalty.Mobile.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfileView : DisposableView
	{
	}
}
