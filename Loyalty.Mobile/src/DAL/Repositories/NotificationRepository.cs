/*
 * Stores notifications and offers read-status and message edits, bulk deletion by id, date-ordered
 * paging and counts. Single-row edits look the row up with the base FindByID, and the async
 * methods wrap synchronous queries in Task.Run.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Model.Abstract;
using Loyalty.Mobile.DAL.Repositories.Abstract;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class NotificationRepository : Repository<NotificationModel>, INotificationRepository
    {
        public NotificationRepository(IDbService dbProvider, IUpdater<NotificationModel> updater) : base(dbProvider, updater)
        {
        }

        /// <summary>
        /// An unknown id is ignored. The whole row is written back with InsertOrReplace, while
        /// UpdateMessage uses Update.
        /// </summary>
        public void SetNotificationReadStatus(long id, bool isRead)
        {
            var notificationModel = FindByID(id);
            if (notificationModel is null)
            {
                return;
            }

            notificationModel.IsRead = isRead;
            mDbProvider.Connection.InsertOrReplace(notificationModel);
        }

        public void DeleteWithId(IEnumerable<long> ids)
        {
            // Ids are joined by commas, e.g. [4, 9] becomes "4,9", giving IN (4,9).
            var sqlRange = GetSqlRange(ids);
            var sql = $"DELETE FROM {mDbProvider.Connection.Table<NotificationModel>().Table.TableName} WHERE Id IN ({sqlRange})";
            mDbProvider.Connection.CreateCommand(sql).ExecuteNonQuery();
        }

        public void UpdateMessage(long id, string message)
        {
            var notificationModel = FindByID(id);
            if (notificationModel is null)
            {
                return;
            }

            notificationModel.Message = message;
            mDbProvider.Connection.Update(notificationModel);
        }

        /// <summary>
        /// Oldest first by Date; with skip 20 and take 10 it yields the 21st to 30th notifications.
        /// The sqlite-net query is returned as an IEnumerable, so rows are read when the caller
        /// enumerates it.
        /// </summary>
        public Task<IEnumerable<NotificationModel>> GetGroupAsync(int skip, int take)
        {
            return Task.Run<IEnumerable<NotificationModel>>(() => mDbProvider.Connection.Table<NotificationModel>()
                .OrderBy(x => x.Date)
                .Skip(skip)
                .Take(take));
        }

        /// <summary>
        /// Same paging as GetGroupAsync, but newest first.
        /// </summary>
        public Task<IEnumerable<NotificationModel>> GetGroupDescAsync(int skip, int take)
        {
            return Task.Run(() =>
                mDbProvider.Connection.Table<NotificationModel>().OrderByDescending(x => x.Date).Skip(skip).Take(take).AsEnumerable());
        }

        public Task<int> GetAllNotificationCountAsync()
        {
            return Task.Run(() => mDbProvider.Connection.Table<NotificationModel>().Count());
        }

        /// <summary>
        /// Counts only rows whose IsRead is false.
        /// </summary>
        public Task<int> GetNotReadCountAsync()
        {
            return Task.Run(() => mDbProvider.Connection.Table<NotificationModel>().Count(x => !x.IsRead));
        }
    }
}
