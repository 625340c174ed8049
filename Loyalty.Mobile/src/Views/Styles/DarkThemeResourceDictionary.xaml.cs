/*
 * XAML-backed resource dictionary, compiled ahead of time, whose entries come from its paired
 * markup.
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
            // Loads the entries declared in the XAML; without this call the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
