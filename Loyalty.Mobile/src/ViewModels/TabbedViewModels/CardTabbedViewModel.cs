/*
 * Tab entry for the cards list. On selection the base resolves a CardsViewModel, and this class
 * then runs its initial update. On deselection it resets that view model and lets the base drop
 * it, and visibility follows authorization alone.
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
    public class CardTabbedViewModel : TabbedViewModel<CardsViewModel>, IOptionalTabbedItem
    {
        public CardTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider) : base(lifetimeScope, customerProvider)
        {
            Title = I18N.Cards;
            // The icon path is plain string concatenation, so ImagePath must already end with any
            // separator the file lookup needs.
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "cards.png");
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
            // The reset must come before base.OnDeselected clears the reference; the
            // null-conditional skips it when no view model is held.
            AssociatedViewModel?.ResetViewModel();
            base.OnDeselected();
        }

        public override void ApplySettings(SettingsModel settings)
        {
            // The inner assignment runs first, so IsAvailable already has its new value when the
            // IsVisible setter raises OnVisibilityChanged.
            IsVisible = IsAvailable = settings.IsAuthorized;
        }
    }
}
