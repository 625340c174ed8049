/*
 * Wish list tab, declared internal. It is always visible and available because the constructor
 * sets both flags and ApplySettings is not overridden. Selection resolves a WishListViewModel
 * through the base and awaits its initial update, and the base clears it on deselection.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using Loyalty.Mobile.Views;
using System.Threading.Tasks;
using Xamarin.Forms;
using I18N = Loyalty.Mobile.Resources.AppResources;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    class WishListTabbedViewModel : TabbedViewModel<WishListViewModel>, IOptionalTabbedItem
    {
        public WishListTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) : base(lifetimeScope, customerProvider)
        {
            Title = I18N.WishList;
            WrapTitle = I18N.WishListWrapTitle;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "wish_list.png");
            IsAvailable = IsVisible = true;
        }

        public override async Task OnSelectedAsync()
        {
            await base.OnSelectedAsync();
            if (AssociatedViewModel == null)
                return;

            await AssociatedViewModel.InitiallyUpdateAsync().ConfigureAwait(false);
        }
    }
}
