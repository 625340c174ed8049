/*
 * Profile tab for authorized users. Selection resolves a ProfileViewModel through the base and
 * awaits its initial update. Deselection first passes OnDeselected on to the profile view model,
 * then lets the base clear it.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Profile;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using System.Threading.Tasks;
using Xamarin.Forms;
using I18N = Loyalty.Mobile.Resources.AppResources;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class ProfileTabbedViewModel : TabbedViewModel<ProfileViewModel>, IOptionalTabbedItem
    {
        public ProfileTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) : base(lifetimeScope, customerProvider)
        {
            Title = I18N.Profile;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "profile.png");
        }

        public override async Task OnSelectedAsync()
        {
            await base.OnSelectedAsync();

            if (AssociatedViewModel is null)
            {
                return;
            }

            await AssociatedViewModel
                .InitiallyUpdateAsync()
                .ConfigureAwait(false);
        }

        public override void ApplySettings(SettingsModel settings)
        {
            // IsVisible is assigned before IsAvailable, so visibility-change handlers run while
            // availability still holds its old value.
            IsAvailable = IsVisible = settings.IsAuthorized;
        }

        public override void OnDeselected()
        {
            // Must run before base.OnDeselected, which sets AssociatedViewModel to null.
            AssociatedViewModel.OnDeselected();
            base.OnDeselected();
        }
    }
}
