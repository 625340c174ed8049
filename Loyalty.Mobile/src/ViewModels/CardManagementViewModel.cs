/*
 * Backs the card management screen by mirroring the card list from the card update service into
 * Cards. It offers three commands that take a CardViewModel parameter: set the main card, block a
 * card, and show unblocking instructions. Cards is refilled wholesale from InitiallyUpdateAsync
 * and from every CardsUpdated event. The command handlers instead change flags on the existing
 * card objects after the service call completes. Blocking reuses SetMainCard after the server
 * call, and only the blocking flow toggles IsLoading.
 */
using System;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels.Abstract;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Essentials;
using Loyalty.Mobile.Views.Infrastructure;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using System.Text;
using Loyalty.Mobile.Resources;
using Loyalty.Mobile.Exceptions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.ViewModels
{
    public class CardManagementViewModel : BindableBaseViewModel, IPermanent
    {
        /// <summary>
        /// Connectivity comes from the plugin's shared instance, not from the constructor, and only
        /// the block flow reads it.
        /// </summary>
        private IConnectivity _connectivity = CrossConnectivity.Current;
        private CardUpdateService _cardUpdateService;
        private IViewNavigation _viewNavigation;

        protected ISettingsUpdateService _settingsUpdateService;

        private bool _isLoading;
        public virtual bool IsLoading
        {
            get => _isLoading;
            private set => SetProperty(ref _isLoading, value);
        }

        /// <summary>
        /// The collection instance never changes; its contents are cleared and refilled so bindings
        /// keep observing the same object.
        /// </summary>
        public virtual ObservableCollection<CardViewModel> Cards { get; } = new ObservableCollection<CardViewModel>();

        public bool IsPermanent { get; } = true;

        public ICommand SetMainCardCommand { get; }
        public ICommand BlockCardCommand { get; }
        public ICommand UnblockCardCommand { get; }

        public ICustomerProvider CustomerProvider { get; }

        public CardManagementViewModel(
            IViewNavigation viewNavigation, ICustomerProvider customerProvider, ISettingsUpdateService settingsUpdateService, CardUpdateService cardUpdateService)
        {
            _viewNavigation = viewNavigation;
            _cardUpdateService = cardUpdateService;
            _cardUpdateService.CardsUpdated += CardUpdateService_CardsUpdated;
            _settingsUpdateService = settingsUpdateService;
            CustomerProvider = customerProvider;
            // Each handler silently returns when the parameter isn't a CardViewModel, so a binding
            // may pass any object.
            SetMainCardCommand = new Command(async x => await SetMainCardCommandHandlerAsync(x).ConfigureAwait(false));
            BlockCardCommand = new Command(async x => await BlockCardCommandHandlerAsync(x).ConfigureAwait(false));
            UnblockCardCommand = new Command(async x => await UnblockCardCommandHandlerAsync(x).ConfigureAwait(false));
        }

        private void CardUpdateService_CardsUpdated(object sender, EventArgs e)
        {
            // Events carrying any other EventArgs type leave Cards untouched.
            if (!(e is CardsUpdatedEventArgs args))
                return;
            SetCards(args.Cards);
        }

        private void SetCards(IEnumerable<CardViewModel> cards)
        {
            Cards.Clear();
            foreach (var card in cards)
            {
                Cards.Add(card);
            }
        }

        private async Task SetMainCardCommandHandlerAsync(object parameter)
        {
            if (!(parameter is CardViewModel card))
                return;

            // Tapping the current main card can't unset it. If no other active, unblocked card is
            // flagged main, a warning is shown and nothing changes. For example, with A main and B
            // active and unblocked, tapping A checks B, finds it not main and shows the alert.
            if (card.IsMainCard)
            {
                if (Cards.Except(new[] { card })
                    .Where(x => x.IsActive && !x.IsBlocked)
                    .All(x => !x.IsMainCard))
                {
                    _viewNavigation.DisplayAlert(AppResources.Warning, AppResources.MainCardShouldBeSet, AppResources.Ok);
                    return;
                }
            }

            // A user cancellation is ignored and a LoyaltyException gets the generic main-card
            // error alert. Other exceptions get no alert from this handler.
            await CommonFuncExtentions.WithTryAsync(() => SetMainCard(card), exceptionHandler: ex =>
            {
                if (ex is OperationCanceledByUserException)
                    return;

                if (ex is LoyaltyException)
                    _viewNavigation.DisplayAlert(AppResources.Warning, AppResources.MainCardSetError, AppResources.Ok);
            }).ConfigureAwait(false);
        }

        private async Task BlockCardCommandHandlerAsync(object parameter)
        {
            if (!(parameter is CardViewModel card))
                return;

            // The offline check runs before the confirmation dialog, so the user is never asked to
            // confirm a request that can't be sent.
            if (!_connectivity.IsConnected)
            {
                _viewNavigation.DisplayAlert(AppResources.InternetConnectionIsLost, AppResources.InternetConnectionLostDescription, AppResources.Ok);
                return;
            }

            var confirm =
                await _viewNavigation.DisplayAlertAsync(
                        AppResources.Warning,
                        AppResources.DoYouReallyWantToBlockCard,
                        AppResources.Ok,
                        AppResources.Cancel
                    )
                    .ConfigureAwait(false);

            if (!confirm)
                return;

            SetIsLoading(true);

            await CommonFuncExtentions.WithTryAsync(
                operation: async () =>
                {
                    // The block request goes out first. SetMainCard then runs with whatever
                    // GetMainCard returns from the current list; a null result makes that step do
                    // nothing.
                    await _cardUpdateService.BlockCardAsync(card.Id, card.Number);
                    await SetMainCard(Cards.GetMainCard());
                },
                successHandler: () =>
                {
                    // The local blocked flag flips only in the success handler, so a failed
                    // request leaves the card shown as unblocked.
                    card.BlockCard();
                },
                exceptionHandler: ex =>
                {
                    if (ex is OperationCanceledByUserException)
                        return;

                    // LoyaltyException text is shown as is; any other failure falls back to the
                    // generic send error.
                    var message = AppResources.DataSendError;
                    if (ex is LoyaltyException ex1)
                        message = ex1.Message;

                    _viewNavigation.DisplayAlert(AppResources.Warning, message, AppResources.Ok);
                });

            SetIsLoading(false);
        }

        private async Task UnblockCardCommandHandlerAsync(object parameter)
        {
            if (!(parameter is CardViewModel))
                return;

            // The trimmed copy decides whether a number exists and is what appears in the message
            // text.
            var phoneNumber = _settingsUpdateService.Settings.SupportPhoneNumber?.Trim();
            var informationMessage = new StringBuilder();
            informationMessage.Append(AppResources.CardUnblockingInstructionsError);

            // The button list doubles as the mode switch: one entry means a plain informational
            // alert, two mean a confirm-to-dial dialog.
            var buttons = new List<string>() { AppResources.Ok };

            if (!string.IsNullOrEmpty(phoneNumber))
            {

                // With a number such as 555 and a support description Desc, the text becomes the
                // instruction, then " by phone number: 555 Desc." and the dial prompt. Without a
                // number it is the instruction plus a period.
                informationMessage.Append(
                    $" {AppResources.ByPhoneNumber.ToLowerInvariant()}: {phoneNumber}");

                if (!string.IsNullOrEmpty(CustomerProvider.SupportDescription))
                    informationMessage.Append($" {CustomerProvider.SupportDescription}.");

                informationMessage.Append($" {AppResources.ShouldDialNumber}");

                buttons.Add(AppResources.Cancel);
            }
            else
            {
                informationMessage.Append(".");
            }

            if (buttons.Count() == 1)
            {
                _viewNavigation.DisplayAlert(AppResources.Warning, informationMessage.ToString(), buttons.First());
                return;
            }

            var isConfirm = await _viewNavigation.DisplayAlertAsync(
                        AppResources.Warning,
                        informationMessage.ToString(),
                        buttons.First(),
                        buttons.Last())
                    .ConfigureAwait(false);

            if (!isConfirm)
                return;

            // Confirming opens the platform dialer through a tel: URI built from the stored
            // setting.
            await Launcher.OpenAsync($"tel:{_settingsUpdateService.Settings.SupportPhoneNumber}").ConfigureAwait(false);
        }

        /// <summary>
        /// Passes the previous main card's id, or null when no card is flagged, to ReplaceMainCard
        /// on a thread-pool task. Only after that completes does it clear the old flag and set the
        /// new one. Clearing first keeps a single card flagged even when the same card is passed
        /// again; a null card does nothing.
        /// </summary>
        private async Task SetMainCard(CardViewModel mainCard)
        {
            if (mainCard == null)
                return;

            var oldMainCard = Cards.FirstOrDefault(x => x.IsMainCard);
            await Task.Run(() => _cardUpdateService.ReplaceMainCard(oldMainCard?.Id, mainCard.Id, mainCard.Number));

            if (oldMainCard != null)
                oldMainCard.IsMainCard = false;

            // Assigning true also raises this card's MainStatusSet event.
            mainCard.IsMainCard = true;
        }

        private void SetIsLoading(bool loading)
        {
            IsLoading = loading;
        }

        public async Task InitiallyUpdateAsync()
        {
            // Awaits the service's local load and copies the returned cards into Cards.
            SetCards(await _cardUpdateService.UpdateLocallyAsync(false));
        }
    }
}
