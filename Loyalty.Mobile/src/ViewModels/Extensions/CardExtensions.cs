/*
 * Chooses the main card from a set of card view models. A card already flagged as main wins;
 * otherwise the earliest-activated eligible card is flagged and returned.
 */
using System.Collections.Generic;
using System.Linq;

namespace Loyalty.Mobile.ViewModels.Extensions
{
    public static class CardExtensions
    {
        public static CardViewModel GetMainCard(this IEnumerable<CardViewModel> cards)
        {
            var allCards = cards as List<CardViewModel> ?? cards.ToList();

            var mainCard = allCards.FirstOrDefault(x => x.IsMainCard);
            if (mainCard != null)
            {
                return mainCard;
            }

            // Virtual, active, unblocked cards are preferred. Only when none exist does the search
            // widen to any active, unblocked card.
            var activeCards = allCards.Where(x => x.IsVirtual && x.IsActive && !x.IsBlocked).ToList();

            var filteredCards = activeCards.Any()
                ? activeCards
                    : allCards.Where(x => x.IsActive && !x.IsBlocked);

            if (!filteredCards.Any())
            {
                return null;
            }

            // The chosen card is changed in place, so the caller's collection sees IsMainCard set.
            // Null comes back when nothing qualifies.
            var newMainCard = filteredCards.OrderBy(x => x.ActivationDate).First();
            newMainCard.IsMainCard = true;

            return newMainCard;
        }
    }
}
