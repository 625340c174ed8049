/*
 * Serves content for the "notification" chapter. It fetches a notification by id and, if it is
 * unread, starts marking it read. It returns the subject as the header and the message as the
 * content.
 */
using System;
using System.Threading.Tasks;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.Services
{
    public class NotificationChapterService : IChapterService
    {
        #region Fields

        private INotificationUpdateService _notificationUpdateService;

        #endregion

        #region Properties

        public string Chapter { get; } = "notification";

        #endregion

        #region ctor

        public NotificationChapterService(INotificationUpdateService notificationUpdateService)
        {
            _notificationUpdateService = notificationUpdateService;
        }

        #endregion

        #region Methods

        public async Task<(string Header, string Content)> GetContent(long id)
        {
            var dto = await _notificationUpdateService.GetNotificationAsync(id);

            // A missing notification throws a plain `Exception` with no message.
            if (dto == null)
            {
                throw new Exception();
            }

            if (!dto.IsRead)
            {
                // Not awaited: the task goes to `SuppressWarning`, and `GetContent` returns
                // without waiting for the read-status update or its event.
                _notificationUpdateService.SetNotificationReadStatusAsync(id, isRead: true, shouldFireEvent: true).SuppressWarning();
            }

            return (dto.Subject, dto.Message);
        }
        #endregion
    }
}
