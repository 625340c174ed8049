/*
 * Summary of a notification without its body: id, timestamp, subject and read flag. It uses
 * contract name "Mailing", and its property names are its wire names.
 */
using System;
using System.Runtime.Serialization;
using Loyalty.Mobile.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Loyalty.Mobile.Services.DTOs
{
	[DataContract(Name = "Mailing")]
	public class NotificationRefDTO
	{
		[DataMember]
		public virtual int ID { get; set; }
		[DataMember]
		public virtual System.DateTime DateTime { get; set; }
		[DataMember]
		public virtual string Subject { get; set; }
		[DataMember]
		public virtual bool IsRead { get; set; }
	}
}
