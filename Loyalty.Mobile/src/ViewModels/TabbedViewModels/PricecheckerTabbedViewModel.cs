/*
 * Price checker tab, shown to authorized users when the price checker is enabled. Selection
 * resolves a PricecheckerViewModel through the base and awaits its initial update. With no
 * deselect override, the base clears the view model.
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
    public class PricecheckerTabbedViewModel : TabbedViewModel<PricecheckerViewModel>, IOptionalTabbedItem
    {
        public PricecheckerTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) 
            : base(lifetimeScope, customerProvider)
        {
            Title = I18N.Pricechecker;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "menu_more_qrcode.png");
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
            // Only visibility follows settings here. IsAvailable is not assigned, so it keeps
            // whatever value it already has.
            IsVisible = settings.IsAuthorized && settings.PricecheckerEnabled;
        }
    }
}
