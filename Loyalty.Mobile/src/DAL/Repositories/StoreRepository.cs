/*
 * Keeps Stores rows and their two property tables in step on top of the Repository<StoreModel>
 * base. Public members read and write through the base and mDbProvider.Connection, and the
 * protected overrides customize that base: DeleteNotExistingItems removes stale store rows and
 * returns their Ids, ProcessRemovedItemIds drops property rows for removed stores,
 * ProcessSavedItems saves each store's PresetProperties, and FillWithChildren loads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Model.Abstract;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Services.Abstract;
using static Loyalty.Mobile.DAL.Repositories.StoreRepository;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class StoreRepository : Repository<StoreModel>, IStoreRepository
    {
        private readonly IStorePropertyRepository _storePropertyRepository;

        private readonly IPresetStorePropertyRepository _presetStorePropertyRepository;

        public StoreRepository(
            IDbService dbService,
            IUpdater<StoreModel> updater,
            IStorePropertyRepository storePropertyRepository,
            IPresetStorePropertyRepository presetStorePropertyRepository) : base(dbService, updater)
        {
            _storePropertyRepository = storePropertyRepository;
            _presetStorePropertyRepository = presetStorePropertyRepository;
        }

        /// <summary>
        /// A null FindByID result ends the call; otherwise the whole row is rewritten with
        /// IsFavorite changed. PresetProperties is Ignore-mapped, so property rows stay untouched.
        /// </summary>
        public void SetStoreFavoriteStatus(long id, bool isFavorite)
        {
            var store = FindByID(id);

            if (store is null) { return; }
            
            store.IsFavorite = isFavorite;

            mDbProvider.Connection.InsertOrReplace(store);
        }

        public IEnumerable<StoreModel> UpdateWith(IEnumerable<StoreModel> stores, Func<StoreModel, bool> predicate)
        {
            return Synchronize(stores, predicate);
        }

        /// <summary>
        /// Materializes to a list first so the PresetProperties set by FillWithChildren stay on the
        /// very objects returned.
        /// </summary>
        public override IEnumerable<StoreModel> Find(Func<StoreModel, bool> predicate)
        {
            var results = base.Find(predicate).ToList();

            FillWithChildren(results);

            return results;
        }

        /// <summary>
        /// Null or empty input does nothing; otherwise both property repositories delete by these
        /// store Ids.
        /// </summary>
        protected override void ProcessRemovedItemIds(IEnumerable<long> removedItemIds)
        {
            if (removedItemIds is null || !removedItemIds.Any()) { return; }

            _storePropertyRepository.DeleteByStoreIds(removedItemIds);

            _presetStorePropertyRepository.DeleteByStoreIds(removedItemIds);
        }

        /// <summary>
        /// Copies only when the input is not already a List. Each saved store needs an Id, since
        /// Id.Value throws on null.
        /// </summary>
        protected override void ProcessSavedItems(IEnumerable<StoreModel> savedItems)
        {
            var savedItemList = savedItems as List<StoreModel> ?? savedItems.ToList();

            if (savedItemList is null || !savedItemList.Any()) { return; }
            
            savedItemList.ForEach(x =>
            {
                _presetStorePropertyRepository.UpdateProperiesByStoreId(x.Id.Value, x.PresetProperties);
            });

        }

        /// <summary>
        /// Runs one preset property query per store, matched on StoreId.
        /// </summary>
        protected override void FillWithChildren(IEnumerable<StoreModel> saved)
        {
            if (saved is null || !saved.Any()) { return; }

            foreach (var store in saved)
            {
                store.PresetProperties = _presetStorePropertyRepository.Find(y => y.StoreId == store.Id).ToList();
            }
        }

        /// <summary>
        /// Rows whose Id is not in upToDateItems come back as partial stores holding only Id,
        /// AreaId and LocalityId, so the predicate may rely only on those. Matches are deleted in
        /// one statement and their Ids returned. Example: Ids 1–4 stored, upToDateItems {1, 2},
        /// predicate AreaId == 7, store 3 in area 7, store 4 in area 8: only 3 is deleted and
        /// returned.
        /// </summary>
        protected override IEnumerable<long> DeleteNotExistingItems(IEnumerable<long> upToDateItems, Func<StoreModel, bool> predicate)
        {
            // Takes the mapped name, Stores, from the Table attribute rather than hard-coding it.
            var tableName = mDbProvider.Connection.Table<StoreModel>().Table.TableName;
            
            var selectCommand = $"SELECT Id, AreaId, LocalityId FROM {tableName} " +
                                    $"WHERE Id NOT IN ({GetSqlRange(upToDateItems)})";

            var partialStores = mDbProvider.Connection.CreateCommand(selectCommand).ExecuteQuery<RetrivedStoreModel>().Select(x => new StoreModel
            {
                Id = x.Id,
                AreaId = x.AreaId,
                LocalityId = x.LocalityId
            })
            .Where(predicate)
            .ToList();

            // Nothing matched, so the DELETE is skipped.
            if(!partialStores.Any()) { return Enumerable.Empty<long>(); }

            var deleteStoreCommand = $"DELETE FROM {tableName} WHERE Id IN ({GetSqlRange(partialStores.Select(x => x.Id.Value))})";

            mDbProvider.Connection.CreateCommand(deleteStoreCommand).ExecuteNonQuery();

            return partialStores.Select(x => x.Id.Value);
        }

        /// <summary>
        /// sqlite-net fills these by column name, so they must match the SELECT list.
        /// </summary>
        private class RetrivedStoreModel
        {
            public long Id { get; set; }

            public long AreaId { get; set; }

            public long LocalityId { get; set; }
        }
    }
}
