/*
 * Maintains per-store preset property rows: bulk deletion by store id, and reconciliation of a
 * store's stored properties against an incoming set, where matching uses the model's Equals.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class PresetStorePropertyRepository : Repository<PresetStorePropertyModel>, IPresetStorePropertyRepository
    {
        public PresetStorePropertyRepository(IDbService dbProvider) : base(dbProvider)
        {
        }

        public void DeleteByStoreIds(IEnumerable<long> deletingStoreIds)
        {
            // Ids are joined with commas and no trailing comma, e.g. [3, 7] gives StoreId IN
            // (3,7).
            var deletingStoreIdsList = deletingStoreIds as List<long> ?? deletingStoreIds.ToList();
            var storeIdsQueryBuilder = new StringBuilder();
            var deletingStoreCount = deletingStoreIdsList.Count();
            for (var i = 0; i < deletingStoreCount; i++)
            {
                storeIdsQueryBuilder.Append($"{deletingStoreIdsList.ElementAt(i)}{(i == deletingStoreCount - 1 ? string.Empty : ",")}");
            }

            var sql = $"DELETE FROM {mDbProvider.Connection.Table<PresetStorePropertyModel>().Table.TableName} " +
                      $"WHERE StoreId IN ({storeIdsQueryBuilder})";
            mDbProvider.Connection.CreateCommand(sql).ExecuteNonQuery();
        }

        public IEnumerable<PresetStorePropertyModel> UpdateProperiesByStoreId(long id,
            IEnumerable<PresetStorePropertyModel> properties)
        {
            var existingProperties = mDbProvider.Connection.Table<PresetStorePropertyModel>().Where(x => x.StoreId == id).ToList();
            // A null properties argument is treated as an empty set, so every existing property of
            // the store is removed.
            var newProperties = properties as List<PresetStorePropertyModel> ?? properties?.ToList() ?? Enumerable.Empty<PresetStorePropertyModel>();

            // Existing rows that equal an incoming property are kept unchanged and returned;
            // existing rows with no equal incoming one are deleted.
            var except = existingProperties.Where(x => newProperties.Any(y => y.Equals(x)));
            existingProperties.Where(x => newProperties.All(y => !y.Equals(x))).ToList().ForEach(Remove);

            // Only incoming properties with a non-empty Value and no equal existing row are
            // inserted, each under this store's id. Example: existing {A, B}, incoming {B, C}: A
            // is deleted, C is inserted, and the result is [B, C].
            var newList = newProperties.Where(x => !string.IsNullOrEmpty(x.Value) && existingProperties.All(y => !y.Equals(x)))
                                       .ToList();
            newList.ForEach(x =>
            {
                x.StoreId = id;
                mDbProvider.Connection.InsertOrReplace(x);
            });

            var output = new List<PresetStorePropertyModel>(except);
            output.AddRange(newList);
            return output;
        }
    }
}
