/*
 * Card repository whose base also gets a card updater; it adds an in-place edit that loads a card
 * by id, lets a callback change it, and writes it back.
 */
using System;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Model.Abstract;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class CardRepository : Repository<CardModel>, ICardRepository
    {
        public CardRepository(IDbService dbService, IUpdater<CardModel> updater) : base(dbService, updater)
        {
        }

        public void UpdateCard(long id, Action<CardModel> action)
        {
            var model = FindByID(id);

            // With a null action the edit is skipped, but the loaded row is still written back as
            // it was.
            action?.Invoke(model);

            mDbProvider.Connection.InsertOrReplace(model);
        }
    }
}
