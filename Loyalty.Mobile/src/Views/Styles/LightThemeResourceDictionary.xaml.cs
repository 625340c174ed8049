/*
 * Code-behind for a resource dictionary whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LightThemeResourceDictionary : ResourceDictionary
    {
        public LightThemeResourceDictionary()
        {
            // Loads the resources declared in XAML; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
