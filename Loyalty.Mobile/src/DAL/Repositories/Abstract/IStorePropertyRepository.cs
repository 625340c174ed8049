/*
 * Store property storage that does not extend IRepository, so it declares its own Find;
 * StoreRepository calls DeleteByStoreIds here when stores are removed.
 */
using Loyalty.Mobile.DAL.Model;
using System;
using System.Collections.Generic;

namespace Loyalty.Mobile.DAL.Repositories.Abstract
{
    public interface IStorePropertyRepository
    {
        void DeleteByStoreIds(IEnumerable<long> deletingStoreIds);

        IEnumerable<StorePropertyModel> UpdateProperiesByStoreId(long id,
                                                                       IEnumerable<StorePropertyModel> properties);

        IEnumerable<StorePropertyModel> Find(Func<StorePropertyModel, bool> predicate);
    }
}
