/*
 * Tab entry for coupons, shown only to authorized users who have coupons enabled. Selecting it
 * lets the base resolve a CouponsViewModel and then awaits its initial update. Deselecting awaits
 * an asynchronous reset of that view model before the base clears the reference.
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
    public class CouponTabbedViewModel : TabbedViewModel<CouponsViewModel>, IOptionalTabbedItem
    {
        public CouponTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) : base(lifetimeScope, customerProvider)
        {
            // A customer-specific title wins when it is non-null; otherwise the localized Coupons
            // string is used.
            Title = customerProvider.CouponItemTitle ?? I18N.Coupons;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "coupons.png");
            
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

        public override async void OnDeselected()
        {
            // As an async void method, the caller returns at this await. base.OnDeselected runs
            // only after the reset completes, so the reference is still set while resetting.
            await AssociatedViewModel.ResetAsync();
            base.OnDeselected();
        }

        public override void ApplySettings(SettingsModel settings)
        {
            // Both flags must be true: IsVisibleCoupons true with IsAuthorized false leaves the
            // tab hidden and unavailable.
            IsVisible = IsAvailable = settings.IsVisibleCoupons && settings.IsAuthorized;
        }
    }
}
