/*
 * Keeps the stored notification's message text, overwriting the message the incoming copy arrived
 * with.
 */
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.DAL.Model.Abstract;

namespace Loyalty.Mobile.DAL
{
    public class NotificationModelUpdater : IUpdater<NotificationModel>
    {
        public void Update(NotificationModel existing, NotificationModel target)
        {
            target.Message = existing.Message;
        }
    }
}
