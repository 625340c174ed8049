/*
 * Builds a resource dictionary filled with the entries declared in its paired XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views.Styles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DarkThemeResourceDictionary : ResourceDictionary
    {
        public DarkThemeResourceDictionary()
        {
            // Loads those XAML entries; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
