/*
 * Notification operations at service level: remote refresh with a RemotelyUpdated event,
 * read-status changes with their own event, delete, single lookups returning DTOs, and paged
 * groups returning NotificationViewModel items rather than stored models.
 */
using Loyalty.Mobile.Services.DTOs;
using Loyalty.Mobile.ViewModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface INotificationUpdateService
    {
        event System.EventHandler RemotelyUpdated;

        event NotificationReadStatusUpdatedEventHandler NotificationsReadStatusUpdated;

        Task<NotificationContentDTO> UpdateContentAsync(long id);

        Task UpdateRemotelyAsync();

        Task SetNotificationReadStatusAsync(long id, bool isRead, bool shouldFireEvent);

        Task DeleteWithIdAsync(IEnumerable<long> ids);

        Task<NotificationDTO> GetNotificationAsync(long id);

        /// <summary>
        /// Same skip/take paging as INotificationRepository, but yielding view models.
        /// </summary>
        Task<IEnumerable<NotificationViewModel>> GetGroupAsync(int skip, int take);

        Task<IEnumerable<NotificationViewModel>> GetGroupDescAsync(int skip, int take);

        Task<int> GetAllNotificationCountAsync();

        Task<int> GetNotReadCountAsync();
    }
}
