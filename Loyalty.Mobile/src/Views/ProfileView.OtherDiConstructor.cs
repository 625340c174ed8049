/*
 * Builds the profile screen from its compiled XAML, then binds it to a ProfileViewModel resolved
 * from the shared Autofac container.
 */
using Autofac;
using Loyalty.Mobile.Services.Interfaces;
using Loyalty.Mobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : DisposableView {
        public ProfileView() {
            InitializeComponent();

            BindingContext = Container.Shared.Resolve<ProfileViewModel>();
        }
    }
}
