/*
 * Resource dictionary compiled from its paired XAML file when built.
 */
using Loyalty.Mobile.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.DalriVel.Droid.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TemplatesResourceDictionary : ResourceDictionary
    {
		public TemplatesResourceDictionary()
		{
			// Loads the XAML-defined entries; without this call the dictionary stays empty.
			InitializeComponent();
		}
    }
}
