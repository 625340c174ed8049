/*
 * Full notification: the NotificationRefDTO fields plus the message body.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{	
	[DataContract]
    public class NotificationDTO : NotificationRefDTO
	{
		[DataMember]
		public virtual string Message { get; set; }
	}
}
