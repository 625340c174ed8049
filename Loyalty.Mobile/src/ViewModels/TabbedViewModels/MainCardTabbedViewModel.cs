/*
 * Main card tab that shows a one-time barcode for the user's main card. It caches the latest card
 * list from CardUpdateService events and picks the first card flagged as main on each selection.
 * It then asks the OneTimeCodeViewModel to display that card's barcode, or a no-card splash when
 * none is found. When the view model's countdown expires, the barcode is displayed again for the
 * current main card.
 */
using Autofac;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.TabbedViewModels.Abstract;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using I18N = Loyalty.Mobile.Resources.AppResources;

namespace Loyalty.Mobile.ViewModels.TabbedViewModels
{
    public class MainCardTabbedViewModel : TabbedViewModel<OneTimeCodeViewModel>, IMandatoryTabbedItem
    {
        /// <summary>
        /// Null until the first CardsUpdated event arrives; each event replaces the whole list.
        /// </summary>
        private IEnumerable<CardViewModel> _cards;

        public MainCardTabbedViewModel(ILifetimeScope lifetimeScope, ICustomerProvider customerProvider,
            CardUpdateService cardUpdateService) : base(lifetimeScope, customerProvider)
        {
            Title = I18N.MyCard;
            Icon = ImageSource.FromFile(customerProvider.ImagePath + "main_card.png");
            // Subscribed in the constructor, so updates that arrive while the tab is not selected
            // are still cached for the next selection.
            cardUpdateService.CardsUpdated += CardUpdateService_CardsUpdated;
        }

        private void CardUpdateService_CardsUpdated(object sender, CardsUpdatedEventArgs e)
        {
            _cards = e.Cards;
        }

        public override async Task OnSelectedAsync()
        {
            await base.OnSelectedAsync();

            if (AssociatedViewModel is null)
            {
                return;
            }

            // Example: cards A (not main) and B (main) give B's Number. A null list, no main card
            // or a null Number all lead to the splash.
            var mainCardNumber = _cards?.FirstOrDefault(x => x.IsMainCard)?.Number;

            if (mainCardNumber is null)
            {
                AssociatedViewModel.ShowNoActiveCardSplash();
                return;
            }

            // When the countdown ends, the code is renewed ("the code will be updated in").
            AssociatedViewModel.CountDownIsExpired -= AssociatedViewModel_CountDownIsExpired;
            AssociatedViewModel.CountDownIsExpired += AssociatedViewModel_CountDownIsExpired;

            await AssociatedViewModel
                .DisplayBarcodeImageAsync(mainCardNumber)
                .ConfigureAwait(false);
        }

        private async void AssociatedViewModel_CountDownIsExpired(object sender, System.EventArgs e)
        {
            var mainCardNumber = _cards?.FirstOrDefault(x => x.IsMainCard)?.Number;

            // The sender check drops expirations from a view model that is no longer the
            // associated one, for example after deselection set the reference to null.
            if (mainCardNumber is null || sender != AssociatedViewModel)
            {
                return;
            }

            await AssociatedViewModel
                .DisplayBarcodeImageAsync(mainCardNumber)
                .ConfigureAwait(false);
        }

        public override async void OnDeselected()
        {
            // The reset is awaited before base.OnDeselected clears the reference it relies on.
            await AssociatedViewModel
                .ResetAsync()
                .ConfigureAwait(false);
            base.OnDeselected();
        }

        public override void ApplySettings(SettingsModel settings)
        {
            // IsVisible is set first here, so OnVisibilityChanged fires before IsAvailable
            // changes.
            IsAvailable = IsVisible = settings.IsAuthorized;
        }
    }
}
