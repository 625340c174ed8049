/*
 * Code-behind for a resource dictionary whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.JALLEVIO.Droid.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemplatesResourceDictionary : ResourceDictionary
    {
        public TemplatesResourceDictionary()
        {
            // Loads the entries declared in the paired XAML; without this call the dictionary
            // stays empty.
            InitializeComponent();
        }
    }
}
