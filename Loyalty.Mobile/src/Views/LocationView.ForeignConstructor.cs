/*
 * Gives LocationView a parameterless constructor that builds the view from its compiled XAML
 * markup.
 */
using Loyalty.Mobile.Extensions.Markups;
using Loyalty.Shared;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.CommunityToolkit.UI.Views.Options;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LocationView : DisposableView {
        public LocationView() {
            // Loads the XAML layout; elements named in the markup stay null until this runs.
            InitializeComponent();
        }
    }
}
