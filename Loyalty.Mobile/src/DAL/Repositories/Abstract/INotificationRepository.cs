/*
 * Notification storage beyond IRepository: read-status and message edits, bulk delete by Ids,
 * counts, and skip/take paging.
 */
using Loyalty.Mobile.DAL.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Loyalty.Mobile.DAL.Repositories.Abstract
{
    public interface INotificationRepository : IRepository<NotificationModel>
    {
        void SetNotificationReadStatus(long id, bool isRead);

        void DeleteWithId(IEnumerable<long> ids);

        void UpdateMessage(long id, string message);

        /// <summary>
        /// skip is how many rows to pass over and take the most to return; for example skip 20,
        /// take 10 gives the third page of ten.
        /// </summary>
        Task<IEnumerable<NotificationModel>> GetGroupAsync(int skip, int take);

        Task<IEnumerable<NotificationModel>> GetGroupDescAsync(int skip, int take);

        Task<int> GetAllNotificationCountAsync();

        Task<int> GetNotReadCountAsync();
    }
}
