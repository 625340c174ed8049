/*
 * Copies the main-card flag from the stored card onto its incoming replacement, clearing it
 * whenever the new card is blocked.
 */
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Model.Abstract;
using Plugin.Connectivity;

namespace Loyalty.Mobile.DAL
{
    public class CardModelUpdater : IUpdater<CardModel>
    {
        public void Update(CardModel existing, CardModel target)
        {
            target.IsMainCard = existing.IsMainCard && !target.IsBlocked;
        }
    }
}
