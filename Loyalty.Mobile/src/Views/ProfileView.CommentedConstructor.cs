/*
 * Gives the partial profile page a parameterless constructor that only loads its compiled XAML
 * layout.
 */
using Autofac;

using Loyalty.Mobile.Core.Services;
using Loyalty.Mobile.Core.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : DisposableView
    {
        public ProfileView()
        {
            // Named XAML elements are only set after this call returns.
            InitializeComponent();
        }
    }
}
