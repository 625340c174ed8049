/*
 * Event data that identifies, by its long id, the notification whose read status changed.
 */
using System;

namespace Loyalty.Mobile.ViewModels.Args
{
    public class NotificationReadStatusUpdatedEventArgs:EventArgs
    {
        /// <summary>
        /// Идентификатор уведомления.
        /// </summary>
        public long Id { get; set; }
    }
}
