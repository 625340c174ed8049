/*
 * Adds a card update that runs an Action on the card found by Id.
 */
using Loyalty.Mobile.DAL.Model;
using System;

namespace Loyalty.Mobile.DAL.Repositories.Abstract
{
    public interface ICardRepository : IRepository<CardModel>
    {
        void UpdateCard(long id, Action<CardModel> action);
    }
}
