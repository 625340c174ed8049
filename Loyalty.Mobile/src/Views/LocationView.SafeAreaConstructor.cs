/*
 * Loads the location view's compiled XAML, then turns on the iOS safe-area setting.
 */
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.Views.Converters;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Diagnostics;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LocationView 
	{
		public LocationView()
		{
            InitializeComponent();
            // This platform-specific setting only affects iOS; other platforms ignore it.
            View.On<iOS>().SetUseSafeArea(true);
        }
    }
}
