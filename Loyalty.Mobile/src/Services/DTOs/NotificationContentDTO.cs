/*
 * Wrapper holding a single string under the wire name "wrapped".
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
	[DataContract]
	public class NotificationContentDTO
	{
		[DataMember (Name = "wrapped")]
		public virtual string Wrapped { get; set; }
	}
}
