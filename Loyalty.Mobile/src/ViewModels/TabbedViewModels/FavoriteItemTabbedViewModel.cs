/*
 * Tab entry for favorite categories, whose title and wrapped title can be overridden per customer.
 * Selection resolves the view model through the base and awaits its initial update. With no
 * deselect override, the base clears the view model, and the next selection resolves it from the
 * scope again.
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
    public class FavoriteItemTabbedViewModel : TabbedViewModel<FavoriteCategoriesViewModel>, IOptionalTabbedItem
    {
        public FavoriteItemTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) : base(lifetimeScope, customerProvider)
        {
            Title = customerProvider.FavoriteItemTitle ?? I18N.FavoriteCategories;
            // WrapTitle falls back independently of Title, so a customer can override one and not
            // the other.
            WrapTitle = customerProvider.FavoriteItemWrapTitle ?? I18N.FavoriteCategoriesWrapTitle;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "favorite_categories.png");
        }

        public override async Task OnSelectedAsync()
        {
            await base.OnSelectedAsync();
            if (AssociatedViewModel is null)
            {
                return;
            }

            await AssociatedViewModel.InitiallyUpdateAsync();
        }

        public override void ApplySettings(SettingsModel settings)
        {
            IsVisible = settings.IsVisibleFavoriteItems;
            // Visibility and availability come from different settings. With
            // IsVisibleFavoriteItems true and the user not authorized, the tab shows but is
            // unavailable.
            IsAvailable = settings.IsAuthorized;
        }
    }
}
