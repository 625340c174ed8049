/*
 * Settings tab backed by CardManagementViewModel, shown and available only to authorized users.
 * Selection resolves that view model through the base and awaits its initial update. With no
 * deselect override, the base drops the reference and the next selection resolves it again.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using System.Threading.Tasks;
using Xamarin.Forms;
using I18N = Loyalty.Mobile.Resources.AppResources;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class SettingsTabbedViewModel : TabbedViewModel<CardManagementViewModel>, IOptionalTabbedItem
    {
        public SettingsTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider)
            : base(lifetimeScope, customerProvider)
        {
            Title = I18N.Settings;
            WrapTitle = I18N.SettingsWrapTitle;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "settings.png");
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
            IsAvailable = IsVisible = settings.IsAuthorized;
        }
    }
}
