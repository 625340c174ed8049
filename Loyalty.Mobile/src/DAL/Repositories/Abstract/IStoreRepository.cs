/*
 * Store operations StoreRepository exposes: favorite toggling, predicate-scoped sync through
 * UpdateWith, FindAll, and a Find that in StoreRepository also loads preset properties.
 */
using System;
using System.Collections.Generic;
using Loyalty.Mobile.DAL.Model;

namespace Loyalty.Mobile.DAL.Repositories.Abstract
{
    public interface IStoreRepository
    {
        void SetStoreFavoriteStatus(long id, bool isFavorite);
            
        IEnumerable<StoreModel> UpdateWith(IEnumerable<StoreModel> stores, Func<StoreModel, bool> predicate);

        IEnumerable<StoreModel> FindAll();

        IEnumerable<StoreModel> Find(Func<StoreModel, bool> predicate);
    }
}
