/*
 * Maps a Notifications row with subject, message, date and an IsRead flag; Id is given by the
 * caller, not generated.
 */
using Loyalty.Mobile.DAL.Model.Abstract;
using SQLite;
using System;

namespace Loyalty.Mobile.DAL.Model
{
    [Table("Notifications")]
    public class NotificationModel : IEntity
    {
        [PrimaryKey]
        public long? Id { get; set; }

        public string Subject { get; set; }

        public string Message { get; set; }

        public DateTime Date { get; set; }

        public bool IsRead { get; set; }
    }
}
