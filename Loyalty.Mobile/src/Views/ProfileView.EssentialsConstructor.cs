/*
 * Supplies ProfileView's parameterless constructor, which builds the page from its XAML, compiled
 * at build time.
 */
using Loyalty.Mobile.Models;
using Loyalty.Mobile.ViewModels;

using Xamarin.Essentials;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms.Xaml;

namespace Loyalty.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : DisposableView
    {
        public ProfileView()
        {
            // Builds the controls declared in XAML; fields for named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
