/*
 * Builds the profile page from XAML compiled at build time, with a parameterless constructor.
 */
using Loyalty.Mobile.ViewModels.Profile;
using Loyalty.Mobile.Views.Selectors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : DisposableView
    {
        public ProfileView()
        {
            // Creates the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
