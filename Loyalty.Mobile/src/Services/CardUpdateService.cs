/*
 * Keeps the user's cards in step between the repository, an in-memory cache and the remote
 * service, and chooses a main card when none is flagged. UpdateLocallyAsync fills the cache from
 * the repository once. UpdateRemotelyAsync runs inside the URL service's check: it fetches cards,
 * refreshes user preferences, synchronizes the repository, replaces the cache and raises
 * CardsUpdated. On the remote path a newly chosen main card is saved through ReplaceMainCard,
 * which writes both the repository and the MainCardNumber setting. UpdateAsync picks the local and
 * remote steps from DownloadTypes flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Enums;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.Providers;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;
using Loyalty.Mobile.ViewModels.Abstract;
using Loyalty.Mobile.ViewModels.Args;
using Loyalty.Mobile.ViewModels.Extensions;
using Plugin.Settings.Abstractions;

namespace Loyalty.Mobile.Services
{
    public class CardUpdateService : UpdateService
    {
        #region -- Private helpers --
        private ICardRepository _cardRepository;
        private ISettings _settings;
        private IUrlUpdateService _urlUpdateService;
        /// <summary>
        /// Filled by the first local load or by each remote sync. Once it is set, later local loads
        /// return it without reading the repository.
        /// </summary>
        private IEnumerable<CardViewModel> _cachedLocalCards;
        private IUserPreferencesUpdateService _userPreferencesUpdateService;
        #endregion

        #region -- Public properties --

        public virtual event EventHandler<CardsUpdatedEventArgs> CardsUpdated;

        #endregion

        #region -- Constructor --

        public CardUpdateService(
            IRemoteDataService remoteDataService,
            ICustomerProvider customerProvider,
            ISettings settings,
            ILoyaltyCredentialsProvider loyaltyCredentialsProvider,
            ICardRepository cardRepository,
            IUrlUpdateService urlUpdateService,
            IUserPreferencesUpdateService userPreferencesUpdateService,
            RemoteProvider remoteProvider)
            : base(remoteDataService, customerProvider, loyaltyCredentialsProvider, remoteProvider)
        {
            _cardRepository = cardRepository;
            _settings = settings;
            _urlUpdateService = urlUpdateService;
            _userPreferencesUpdateService = userPreferencesUpdateService;
        }

        #endregion

        #region -- Public helpers --

        public virtual async Task<IEnumerable<CardViewModel>> UpdateLocallyAsync(bool shouldRaise = false)
        {
            // A cache hit returns at once. It skips the main-card check and does not raise
            // CardsUpdated, even when shouldRaise is true.
            if (_cachedLocalCards != null)
                return _cachedLocalCards;

            // Mapping runs on a thread-pool thread. The main-card choice that follows changes only
            // the cached view models and is not saved to the repository or to settings.
            _cachedLocalCards =
                await Task.Run(() =>
                {
                    var modelCards =
                        _cardRepository.FindAll();

                    return Mapper.Map<IEnumerable<CardViewModel>>(modelCards);
                });

            // check main card

            if (!_cachedLocalCards.Any(x => x.IsMainCard))
                SetMainCard(_cachedLocalCards);

            // Local loads notify listeners only when asked to, so plain reads by callers raise
            // nothing.
            if(shouldRaise)
                CardsUpdated?.Invoke(this, new CardsUpdatedEventArgs { Cards = _cachedLocalCards });

            return _cachedLocalCards;
        }

        /// <summary>
        /// The whole sequence runs inside WithUrlCheck, using the base class's _connectivity. An
        /// exception from the token or card calls stops it before the repository is touched.
        /// </summary>
        public async Task UpdateRemotelyAsync()
        {
            await _urlUpdateService
                .WithUrlCheck(async () =>
                {
                    // token
                    var token =
                        await _loyaltyCredentialsProvider
                        .GetTokenAsync();

                    // get remote cards
                    var remoteCards =
                        await _remoteDataService
                            .GetCards(_loyaltyCredentialsProvider.Url, token, _customerProvider.ApplicationId, CancellationToken.None);


                    // The user-preference refresh is wrapped so that its failure does not stop the
                    // card sync that follows.
                    await new Func<Task>(async () =>
                        {
                            await _userPreferencesUpdateService.UpdateRemotelyAsync();
                        })
                        .WithTryAsync();

                    // sync 

                    _cachedLocalCards =
                        await Task.Run(() => 
                        {
                            // to local models
                            var remoteModels =
                                Mapper.Map<IEnumerable<DAL.Model.CardModel>>(remoteCards);

                            // Synchronize decides the stored set from the remote models. Its
                            // result, not the raw remote list, becomes the new cache.
                            var syncedModels =
                                _cardRepository.Synchronize(remoteModels);

                            // to viewModels
                            return Mapper.Map<IEnumerable<CardViewModel>>(syncedModels);
                        });



                    // Raised before the main-card check, so listeners get the synced cards even
                    // when none of them is main yet.
                    CardsUpdated?.Invoke(this, new CardsUpdatedEventArgs { Cards = _cachedLocalCards });

                    if (_cachedLocalCards.Any(x => x.IsMainCard))
                        return;
                    // redefine main card
                    var newMainCard = SetMainCard(_cachedLocalCards);

                    // When no card is both active and unblocked, no main card can be chosen and
                    // nothing is saved.
                    if (newMainCard == null)
                        return;

                    // The old id is null because no card was flagged main. This call saves the new
                    // choice to the repository and to settings.
                    ReplaceMainCard(null, newMainCard.Id, newMainCard.Number);
                }, _connectivity);
        }

        public virtual async Task UpdateAsync(DownloadTypes types)
        {
            // Any exception from either step is swallowed. Callers get a completed task and learn
            // of results only through CardsUpdated.
            try
            {
                // DownloadTypes is used as bit flags. For example, Locally | Remotely sets both
                // booleans, giving a local load that raises the event, followed by a remote sync.
                bool isRemotelyUpdateRequired = (types & DownloadTypes.Remotely).Equals(DownloadTypes.Remotely);
                bool isLocallyUpdateRequired = (types & DownloadTypes.Locally).Equals(DownloadTypes.Locally);

                // ConfigureAwait(false) is used only when the local load is the last step. When a
                // remote sync follows, the continuation resumes on the captured context.
                if (isLocallyUpdateRequired)
                    if (!isRemotelyUpdateRequired)
                        await UpdateLocallyAsync(true).ConfigureAwait(false);
                    else
                        await UpdateLocallyAsync(true);


                if (!isRemotelyUpdateRequired)
                    return;

                await UpdateRemotelyAsync().ConfigureAwait(false);
            }
            catch { }
        }

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Returns the card already flagged main, if there is one. Otherwise it takes the
        /// earliest-activated active, unblocked virtual card, or if there is none, the
        /// earliest-activated active, unblocked card of any kind, and sets its IsMainCard. For
        /// example, qualifying virtual cards activated on day 3 and day 7 give the day-3 card. With
        /// nothing active and unblocked, it returns null.
        /// </summary>
        private CardViewModel SetMainCard(IEnumerable<CardViewModel> cards)
        {
            // Reuses the list when the input already is one, instead of enumerating the sequence
            // into a new list.
            var ls = cards as List<CardViewModel> ?? cards.ToList();

            // 1. set main card by property IsMainCards
            var mainCard = ls.FirstOrDefault(x => x.IsMainCard);

            if (mainCard != null)
                return mainCard;

            var virtualCards = ls.Where(x => x.IsVirtual && x.IsActive && !x.IsBlocked).ToList();

            // 2. set virtual card with the earliest activation date OR activated
            var firstVirtual = (!virtualCards.Any() ? ls.Where(x => x.IsActive && !x.IsBlocked) : virtualCards)
                .OrderBy(x => x.ActivationDate)
                .FirstOrDefault();

            if (firstVirtual == null)
                return null;

            firstVirtual.IsMainCard = true;

            return firstVirtual;
        }

        /// <summary>
        /// Clears the flag on the old card only when an id is given. It then sets the flag on the
        /// new card and stores the new card number under the MainCardNumber setting.
        /// </summary>
        public void ReplaceMainCard(long? oldMainCardId, long newMainCardId, string newMainCardNumber)
        {
            if (oldMainCardId.HasValue)
                _cardRepository.UpdateCard(oldMainCardId.Value, card => card.IsMainCard = false);

            _cardRepository.UpdateCard(newMainCardId, card => card.IsMainCard = true);

            _settings.AddOrUpdateValue("MainCardNumber", newMainCardNumber);
        }

        /// <summary>
        /// Blocks the card remotely first. The repository marks it blocked only after that call
        /// completes, so a remote failure leaves the local card unchanged. User preferences are
        /// refreshed last.
        /// </summary>
        public async Task BlockCardAsync(long id, string cardNumber)
        {
            // token
            var token =
                await _loyaltyCredentialsProvider
                .GetTokenAsync()
                .ConfigureAwait(false);

            // block
            await _remoteDataService
                .BlockCard(cardNumber, _loyaltyCredentialsProvider.Url, token, _customerProvider.ApplicationId, CancellationToken.None)
                .ConfigureAwait(false);

            // local update
            _cardRepository.UpdateCard(id, card => card.IsBlocked = true);

            // updata user preferencec
            await _userPreferencesUpdateService.UpdateRemotelyAsync().ConfigureAwait(false);
        }

        #endregion
    }
}
