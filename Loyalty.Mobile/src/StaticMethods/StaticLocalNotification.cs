/*
 * Turns a key/value payload into a Shiny local notification and shows it. It asks the notification
 * manager for access first and sends only when access is Available. Any exception from building or
 * sending ends the method silently, and since the method is async void, callers cannot await it.
 */
using Shiny;
using Shiny.Notifications;
using System;
using System.Collections.Generic;

namespace Loyalty.Mobile.StaticMethods
{
    public static class StaticLocalNotification
    {
        public static async void DisplayNotification(IDictionary<string, object> data)
        {
            try
            {
                var notification = new Notification();

                if (data.TryGetValue("title", out var temp_title))
                {
                    notification.Title = temp_title.ToString();
                }
                if (data.TryGetValue("body", out var temp_message))
                {
                    notification.Message = temp_message.ToString();
                }
                if (data.TryGetValue("objectId", out var temp_id))
                {
                    int id;
                    // A missing objectId leaves Id untouched, but a value that does not parse as
                    // an int, such as "abc", gives Id 0.
                    id = int.TryParse(temp_id.ToString(), out int result) ? result : 0;

                    notification.Id = id;
                }
                var access = await ShinyHost.Resolve<INotificationManager>().RequestAccess();
                if (access == AccessState.Available)
                {
                    await ShinyHost.Resolve<INotificationManager>().Send(notification);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
