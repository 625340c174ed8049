/*
 * Mandatory tab for gifts, shown and available only to authorized users. Selecting it resolves a
 * GiftsViewModel through the base and awaits its initial update. Deselecting resets that view
 * model synchronously and then lets the base clear the reference.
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
    public class GiftTabbedViewModel : TabbedViewModel<GiftsViewModel>, IMandatoryTabbedItem
    {
        public GiftTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) 
            : base(lifetimeScope, customerProvider)
        {
            Title = I18N.Gifts;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "gift.png");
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

        public override void OnDeselected()
        {
            // Reset runs before base.OnDeselected, because the base sets AssociatedViewModel to
            // null.
            AssociatedViewModel.Reset();
            base.OnDeselected();
        }

        public override void ApplySettings(SettingsModel settings)
        {
            // The inner assignment sets IsAvailable first, so OnVisibilityChanged handlers already
            // see the new availability.
            IsVisible = IsAvailable = settings.IsAuthorized;
        }
    }
}
