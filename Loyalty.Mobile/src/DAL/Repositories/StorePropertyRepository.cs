/*
 * Same store-property maintenance as the preset repository, but for StorePropertyModel: properties
 * are matched by Name, and existing rows are loaded through SQLiteNetExtensions.
 */
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Services.Abstract;
using SQLiteNetExtensions.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class StorePropertyRepository : Repository<StorePropertyModel>, IStorePropertyRepository
    {
        public StorePropertyRepository(IDbService dbService) : base(dbService)
        {
        }

        public void DeleteByStoreIds(IEnumerable<long> deletingStoreIds)
        {
            // Builds StoreId IN (...) from the ids joined by commas, e.g. [3, 7] gives (3,7).
            var deletingStoreIdsList = deletingStoreIds as List<long> ?? deletingStoreIds.ToList();
            var storeIdsQueryBuilder = new StringBuilder();
            var deletingStoreCount = deletingStoreIdsList.Count();
            for (var i = 0; i < deletingStoreCount; i++)
            {
                storeIdsQueryBuilder.Append($"{deletingStoreIdsList.ElementAt(i)}{(i == deletingStoreCount - 1 ? string.Empty : ",")}");
            }

            var sql = $"DELETE FROM {mDbProvider.Connection.Table<StorePropertyModel>().Table.TableName} " +
                      $"WHERE StoreId IN ({storeIdsQueryBuilder})";
            mDbProvider.Connection.CreateCommand(sql).ExecuteNonQuery();
        }

        public IEnumerable<StorePropertyModel> UpdateProperiesByStoreId(long id, IEnumerable<StorePropertyModel> properties)
        {
            // Existing rows are read with GetAllWithChildren, with recursive loading turned off.
            var existingProperties = mDbProvider.Connection.GetAllWithChildren<StorePropertyModel>(x => x.StoreId == id, false);
            var newProperties = properties as List<StorePropertyModel> ?? properties.ToList();

            // A Name match keeps the stored row as it is, and that stored row, not the incoming
            // one, is returned. Example: existing names {color, size}, incoming size="L" and
            // weight="": color is deleted, weight is skipped for its empty Value, and the stored
            // size row is returned.
            var except = existingProperties.Where(x => newProperties.Any(y => y.Name == x.Name));
            existingProperties.Where(x => newProperties.All(y => y.Name != x.Name)).ToList().ForEach(Remove);

            var newList = newProperties.Where(x => !string.IsNullOrEmpty(x.Value) && existingProperties.All(y => y.Name != x.Name)).ToList();
            newList.ForEach(x =>
            {
                x.StoreId = id;
                mDbProvider.Connection.InsertOrReplace(x);
            });

            var output = new List<StorePropertyModel>(except);
            output.AddRange(newList);
            return output;
        }
    }
}
