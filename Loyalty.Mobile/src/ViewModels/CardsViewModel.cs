/*
 * Drives the cards dashboard, which shows the customer's cards and a bonus indicator. Both are
 * filled once from local loads in InitiallyUpdateAsync and afterwards only through events from the
 * card and indicator update services. The refresh command calls UpdateAsync, which skips remote
 * work when offline or when no server URL is stored. Otherwise UpdateAsync starts both remote
 * updates together. Tapping a card opens purchase history for that card, and a visibility change
 * of the card activity panel recomputes the activity description.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.ViewModels.Abstract;
using System.Collections.Generic;
using Loyalty.Mobile.ViewModels.CardActivities;
using Loyalty.Mobile.Providers;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Loyalty.Mobile.Views.Infrastructure;
using Loyalty.Mobile.Resources;
using Plugin.Connectivity;
using Xamarin.Forms;
using Microsoft.Extensions.DependencyInjection;
using Loyalty.Mobile.Services;
using Loyalty.Mobile.Services.Abstract;
using System.Text;
using Plugin.Settings.Abstractions;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.ViewModels
{
    public class CardsViewModel : ExecutableViewModel
    {
        private IndicatorUpdateService _indicatorUpdateService;
        /// <summary>
        /// Guards InitiallyUpdateAsync so local data is loaded at most once per instance.
        /// </summary>
        private bool _isInitiallyUpdated;

        protected ISettings _settings;
        private IViewNavigation _viewNavigation;

        public CardUpdateService CardUpdateService
        {
            get => _cardUpdateService;
            private set => SetProperty(ref _cardUpdateService, value);
        }

        #region Indicator
        private CardUpdateService _cardUpdateService;
        private IndicatorViewModel _indicator;
        private string _saved;
       
        public CardActivityViewModel CardActivityViewModel { get; private set; }

        public IndicatorViewModel Indicator
        {
            get => _indicator;
            private set => SetProperty(ref _indicator, value);
        }
        public string Saved
        {
            get => _saved;
            private set => SetProperty(ref _saved, value);
        }
        
        public string AddCard { get; }

        /// <summary>
        /// One instance whose contents are swapped, so bindings stay attached across updates.
        /// </summary>
        public virtual ObservableCollection<CardViewModel> Cards
        {
            get; private set;
        } = new ObservableCollection<CardViewModel>();

        public string ClientAccountInformation { get; } = AppResources.ClientAccountInformation;

        /// <summary>
        /// Column captions join a resource label with the short bonus unit, for example "Available,
        /// &lt;unit&gt;".
        /// </summary>
        public string Available { get; } = $"{AppResources.Available}, {AppResources.BonusShort}";
        public string Payed { get; } = $"{AppResources.PaidCaption}, {AppResources.BonusShort}";
        public string Burned { get; } = $"{AppResources.Burned}, {AppResources.BonusShort}";
        #endregion Indicator


        bool _isRefreshing = false;
        public virtual bool IsRefreshing
        {
            get => _isRefreshing;
            private set
            {
                SetProperty(ref _isRefreshing, value);
            }
        }

        public ICommand RedirectToBuysHistoryCommand { get; }
        public ICustomerProvider CustomerProvider { get; }

        private string _cardActivityDescription;

        public string CardActivityDescription
        {
            get => _cardActivityDescription;
            set => SetProperty(ref _cardActivityDescription, value);
        }

        public CardsViewModel(IViewNavigation viewNavigation,
                              ISettings settings,
                              ICustomerProvider customerProvider,
                              CardActivityViewModel cardActivityViewModel, 
                              CardUpdateService cardUpdateService, 
                              IndicatorUpdateService indicatorUpdateService)
        {
            _settings = settings;
            _indicatorUpdateService = indicatorUpdateService;
            _indicatorUpdateService.IndicatorsUpdated += IndicatorUpdateService_IndicatorsUpdated;
            _viewNavigation = viewNavigation;
            CardActivityViewModel = cardActivityViewModel;
            CardActivityViewModel.VisibilityChanged += CardActivityViewModel_VisibilityChanged;
            // Created once here and afterwards only updated in place, so the object bound to the
            // view never changes.
            Indicator = new IndicatorViewModel();
            CustomerProvider = customerProvider;
            AddCard = AppResources.AddCard;

            CardUpdateService = cardUpdateService;
            // Card list events replace Cards and then recompute the activity description.
            CardUpdateService.CardsUpdated += CardUpdateService_CardsUpdated;
            RedirectToBuysHistoryCommand = new Command(
                async x => await RedirectToBuysHistoryCommandHandlerAsync(x));
            
        }


        private void CardActivityViewModel_VisibilityChanged(object sender, EventArgs e)
        {
            UpdateCardActivityDescription(Cards);
        }

        private void CardUpdateService_CardsUpdated(object sender, EventArgs e)
        {
            if (!(e is CardsUpdatedEventArgs args))
                return;
            UpdateCards(args.Cards);
        }

        private void UpdateCards(IEnumerable<CardViewModel> cards)
        {
            // Materialized before Clear so a lazy sequence is enumerated once, and not after Cards
            // has been emptied. A List argument is used as is.
            var cards1 = cards as List<CardViewModel> ?? cards.ToList();
            Cards.Clear();
            cards1.ForEach(Cards.Add);

            UpdateCardActivityDescription(Cards);
        }
        private void IndicatorUpdateService_IndicatorsUpdated(object sender, EventArgs e)
        {
            // Only IndicatorUpdatedEventArgs updates the indicator; any other argument type is
            // ignored.
            if (!(e is IndicatorUpdatedEventArgs args))
                return;
            Indicator.Update(args.Indicator);
        }
        protected override async Task CommandHandlerAsync(object b)
        {
            // The refreshing flag stays true for the whole of UpdateAsync, including both remote
            // requests.
            IsRefreshing = true;
            await UpdateAsync();
            IsRefreshing = false;
        }

        private async Task RedirectToBuysHistoryCommandHandlerAsync(object parameter)
        {
            if (!(parameter is CardViewModel card))
                return;

            // The initializer passes the tapped card's id to the target view model. If navigation
            // doesn't yield a BuysHistoryViewModel, InitializeAsync is skipped.
            if (!(_viewNavigation.Navigate<BuysHistoryViewModel>(x =>
            {
                if (x is BuysHistoryViewModel vm)
                    vm.SetApplyedCard(card.Id);

                return Task.CompletedTask;
            }) is BuysHistoryViewModel viewModel))
            {
                return;
            }

            await viewModel.InitializeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Returns the first reason remote data can't be fetched, checking connectivity before the
        /// stored LoyaltyUrl setting. Null means neither check failed.
        /// </summary>
        protected virtual string GetUnreachableReason()
        {
            if (!_connectivity.IsConnected) //не подключился к интернет
                return AppResources.InternetConnectionIsLost;
            var loyaltyUrl = _settings.GetValueOrDefault(@"LoyaltyUrl", string.Empty);
            if (string.IsNullOrEmpty(loyaltyUrl)) //не настроил ip
                return AppResources.LoyaltyServerIsNotSet;
            return null;
        }

        /// <summary>
        /// Recomputed whenever Cards is refilled or the activity panel reports a visibility change.
        /// </summary>
        private void UpdateCardActivityDescription(IEnumerable<CardViewModel> cards)
        {
            var cards1 = cards as List<CardViewModel> ?? cards.ToList();

            var text = new StringBuilder();
            

            CardActivityDescription = text.ToString();
        }

        public async Task InitiallyUpdateAsync()
        {
            if (_isInitiallyUpdated)
                return;

            // The flag is set before the first await, so a second call made while loading is in
            // progress returns at once instead of loading twice.
            _isInitiallyUpdated = true;

            var indicator = await _indicatorUpdateService.UpdateLocallyAsync(false);
            if (indicator != null)
            {
                Indicator.Update(indicator);
                // The Saved caption takes the currency sign from the local indicator and stays
                // unset when no local indicator exists.
                Saved = $"{AppResources.Saved}, {indicator.CurrencySign}";
            }

            var cards = await _cardUpdateService.UpdateLocallyAsync(false);

            UpdateCards(cards);
        }

        public async Task UpdateAsync()
        {
            // When a reason exists, the method waits briefly and returns without any remote call;
            // the reason text isn't shown from here.
            var unreachableReason = GetUnreachableReason();
            if (!string.IsNullOrEmpty(unreachableReason))
            {
                await Task.Delay(10);
                return;
            }

            // Both tasks start before the await, so card and indicator requests run concurrently,
            // each inside its own WithTryAsync call. Their results aren't read here; Cards and
            // Indicator change only through the subscribed events.
            var updateCardTask = CommonFuncExtentions.WithTryAsync(
                operation: () => _cardUpdateService.UpdateRemotelyAsync());

            var updateIndicatorTask = CommonFuncExtentions.WithTryAsync(
                operation: () => _indicatorUpdateService.UpdateRemotelyAsync());

            await Task.WhenAll(updateCardTask, updateIndicatorTask);
        }


        public void ResetViewModel()
        {
            // Only the activity panel is reset; cards and indicator keep their current data.
            CardActivityViewModel.Reset();
        }
    }
}
