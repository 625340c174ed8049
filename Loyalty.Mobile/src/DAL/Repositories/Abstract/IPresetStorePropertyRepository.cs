/*
 * Preset property storage used by StoreRepository: DeleteByStoreIds when stores are removed,
 * UpdateProperiesByStoreId for each saved store's PresetProperties, and inherited Find to load
 * them.
 */
using Loyalty.Mobile.DAL.Model;
using System.Collections.Generic;

namespace Loyalty.Mobile.DAL.Repositories.Abstract
{
    public interface IPresetStorePropertyRepository : IRepository<PresetStorePropertyModel>
    {
        void DeleteByStoreIds(IEnumerable<long> deletingStoreIds);

        IEnumerable<PresetStorePropertyModel> UpdateProperiesByStoreId(long id,
                                                                       IEnumerable<PresetStorePropertyModel> properties);
    }
}
