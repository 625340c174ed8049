using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightThemeResourceDictionary : ResourceDictionary
    {
    }
}
