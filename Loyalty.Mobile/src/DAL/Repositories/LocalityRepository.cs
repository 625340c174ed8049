/*
 * Locality repository that syncs stored localities with a fresh list, and deletes only those stale
 * rows that a caller-supplied filter selects.
 */
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Services.Abstract;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Threading.Tasks;
using SQLite;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class LocalityRepository : Repository<LocalityModel>, ILocalityRepository
    {
        public LocalityRepository(IDbService dbProvider) : base(dbProvider)
        { }

        /// <summary>
        /// Runs the base Synchronize on a thread-pool task so the caller can await it off the
        /// calling thread.
        /// </summary>
        public Task<IEnumerable<LocalityModel>> UpdateWith(IEnumerable<LocalityModel> models, Func<LocalityModel, bool> predicate)
        {
            return Task.Run(() => Synchronize(models, predicate));
        }

        /// <summary>
        /// Selects rows whose Id is missing from the up-to-date set and builds models holding only
        /// Id and AreaId, so the predicate can test nothing else. It then deletes the rows that
        /// pass. Example: up-to-date {1,2}, stored rows 3 (area 5) and 4 (area 7), predicate AreaId
        /// == 5: only row 3 is deleted and [3] returned.
        /// </summary>
        protected override IEnumerable<long> DeleteNotExistingItems(IEnumerable<long> upToDateItems, Func<LocalityModel, bool> predicate)
        {
            var q = $"SELECT Id, AreaId FROM {mDbProvider.Connection.Table<LocalityModel>().Table.TableName} WHERE Id NOT IN ({GetSqlRange(upToDateItems)})";

            var models = mDbProvider.Connection.CreateCommand(q).ExecuteQuery<RetrivedLocalityModel>()
                .Select(x => new LocalityModel()
                {
                    Id = x.Id,
                    AreaId = x.AreaId,
                }).Where(predicate).ToList();

            // When no stale row passes the predicate, no DELETE is built or run.
            if (!models.Any())
            {
                return Enumerable.Empty<long>();
            }

            q = $"DELETE FROM {mDbProvider.Connection.Table<LocalityModel>().Table.TableName} WHERE Id IN ({GetSqlRange(models.Select(x => x.Id.Value))})";

            mDbProvider.Connection.CreateCommand(q).ExecuteNonQuery();

            return models.Select(x => x.Id.Value);
        }

        /// <summary>
        /// Row shape for the raw query, mapping only the two selected columns.
        /// </summary>
        private class RetrivedLocalityModel
        {
            public long Id { get; set; }
            public long AreaId { get; set; }
        }
    }
}
