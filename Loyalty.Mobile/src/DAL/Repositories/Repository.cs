/*
 * Generic sqlite-net repository base. On construction it creates T's table if it is absent and
 * runs a creation hook. It then offers lookups, removal and Synchronize, which deletes rows
 * missing from the incoming set, writes each item with its children and returns the rows matching
 * a predicate. Virtual hooks let subclasses act at fixed points in that flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SQLite;
using SQLiteNetExtensions.Extensions;
using Loyalty.Mobile.DAL.Model.Abstract;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DAL.Repositories
{
    public abstract class Repository<T> : IRepository<T> where T : class, IEntity, new()
    {
        protected readonly IDbService mDbProvider;
        /// <summary>
        /// Set only by the two-argument constructor; when it is null, stored rows are overwritten
        /// with no update step.
        /// </summary>
        private IUpdater<T> mUpdater;

        /// <summary>
        /// TableCreationHandler runs only when the table was just created, so seeding happens once.
        /// Any exception from the check or the creation is caught, and construction continues.
        /// </summary>
        protected Repository(IDbService dbProvider)
        {
            mDbProvider = dbProvider;
            try
            {
                if (TableExists())
                {
                    return;
                }

                _ = mDbProvider.Connection.CreateTable<T>();
                TableCreationHandler();
            }
            catch
            {
            }
        }

        protected Repository(IDbService dbProvider, IUpdater<T> updater)
        {
            mDbProvider = dbProvider;
            mUpdater = updater;
            try
            {
                if (TableExists())
                {
                    return;
                }

                _ = mDbProvider.Connection.CreateTable<T>();
                TableCreationHandler();
            }
            catch
            {
            }
        }

        public virtual IEnumerable<T> FindAll() => mDbProvider.Connection.Table<T>();

        public virtual void Remove(T item)
        {
            // A null item or an item with no Id is ignored; otherwise the row is deleted by
            // primary key.
            if (item?.Id == null)
            {
                return;
            }

            _ = mDbProvider.Connection.Delete<T>(item.Id);
        }

        public T FindByID(long? id) => mDbProvider.Connection.Table<T>().SingleOrDefault(model => model.Id == id);

        /// <summary>
        /// The predicate is a Func, not an expression, so this binds to LINQ to Objects: every row
        /// is loaded and filtered in memory.
        /// </summary>
        public virtual IEnumerable<T> Find(Func<T, bool> predicate) => mDbProvider.Connection.Table<T>().Where(predicate);

        /// <summary>
        /// Items with an Id form the up-to-date set. Example: stored ids {1, 2, 3}, item ids {2, 3,
        /// null}: row 1 is deleted, rows 2 and 3 are replaced, the Id-less item is inserted, and
        /// every row with an Id is returned.
        /// </summary>
        public virtual IEnumerable<T> Synchronize(IEnumerable<T> items)
        {
            var itemList = items as List<T> ?? items.ToList();
            Func<T, bool> predicate = x => x.Id != null;
            var deletingItemsIds =
                DeleteNotExistingItems(itemList.Where(predicate).Select(x => x.Id.Value), predicate);

            return CommonSynchronize(itemList, deletingItemsIds, predicate);
        }

        public string GetTableName()
        {
            var attribute = typeof(T).GetCustomAttributes(typeof(TableAttribute), false)
                                     .FirstOrDefault() as TableAttribute;

            return attribute == null ? typeof(T).Name : attribute.Name;
        }

        /// <summary>
        /// The predicate must pass only items with a non-null Id, since their Id.Value is read.
        /// </summary>
        protected IEnumerable<T> Synchronize(IEnumerable<T> items, Func<T, bool> predicate)
        {
            var itemList = items as List<T> ?? items.ToList();
            var deletingItemsIds = DeleteNotExistingItems(itemList.Where(predicate).Select(x => x.Id.Value), predicate);

            return CommonSynchronize(itemList, deletingItemsIds, predicate);
        }

        /// <summary>
        /// The updater receives the stored row and the incoming item before the incoming item
        /// replaces that row, and UpdateWithChildren then writes its relationships. The result is
        /// re-read from the table with the same predicate.
        /// </summary>
        private IEnumerable<T> CommonSynchronize(IEnumerable<T> items, IEnumerable<long> removedItemIdCollection, Func<T, bool> predicate)
        {
            ProcessRemovedItemIds(removedItemIdCollection);

            var itempList = items as List<T> ?? items.ToList();
            foreach (var item in itempList)
            {
                var itemInDb = FindByID(item.Id);
                if (itemInDb != null)
                {
                    mUpdater?.Update(itemInDb, item);
                }

                _ = mDbProvider.Connection.InsertOrReplace(item);
                mDbProvider.Connection.UpdateWithChildren(item);
            }
            ProcessSavedItems(itempList);

            var saved = Find(x => predicate(x)).ToList();
            FillWithChildren(saved);

            return saved;
        }

        protected bool TableExists()
        {
            return mDbProvider.Connection
                .CreateCommand("SELECT name FROM sqlite_master WHERE type='table' AND name=?",
                    mDbProvider.Connection.Table<T>().Table.TableName)
                .ExecuteScalar<string>() != null;
        }

        /// <summary>
        /// The ids about to be deleted are read first with the same IN range, so they can be handed
        /// to ProcessRemovedItemIds. The base ignores predicate.
        /// </summary>
        protected virtual IEnumerable<long> DeleteNotExistingItems(IEnumerable<long> upToDateItems, Func<T, bool> predicate)
        {
            var sqlRange = GetSqlRange(upToDateItems);
            var getDeletedItems = $"SELECT Id FROM {mDbProvider.Connection.Table<T>().Table.TableName} WHERE Id NOT IN ({sqlRange})";
            var deletedItemIdCollection = mDbProvider.Connection.CreateCommand(getDeletedItems).ExecuteQuery<T>()
                .Select(x => x.Id.Value).ToList();

            var deleteNotExistingItemsSql = $"DELETE FROM {mDbProvider.Connection.Table<T>().Table.TableName} WHERE Id NOT IN ({sqlRange})";
            mDbProvider.Connection.CreateCommand(deleteNotExistingItemsSql).ExecuteNonQuery();

            return deletedItemIdCollection;
        }

        /// <summary>
        /// Joins ids with commas for an SQL IN list, e.g. [5, 8, 13] gives "5,8,13" with no
        /// trailing comma.
        /// </summary>
        protected string GetSqlRange(IEnumerable<long> items)
        {
            var itemsList = items as List<long> ?? items.ToList();

            var stringBuilder = new StringBuilder();
            var range = itemsList.Count();
            for (var i = 0; i < range; i++)
            {
                stringBuilder.Append($"{itemsList.ElementAt(i)}{(i == range - 1 ? string.Empty : ",")}");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Called with the ids just deleted, before any incoming item is written.
        /// </summary>
        protected virtual void ProcessRemovedItemIds(IEnumerable<long> removedItemIds)
        {
        }

        /// <summary>
        /// Called after all incoming items are written and before the result is re-read.
        /// </summary>
        protected virtual void ProcessSavedItems(IEnumerable<T> savedItems)
        {
        }

        /// <summary>
        /// Called with the re-read result so subclasses can load child objects.
        /// </summary>
        protected virtual void FillWithChildren(IEnumerable<T> saved)
        {
        }

        protected virtual void TableCreationHandler() { }
    }
}
