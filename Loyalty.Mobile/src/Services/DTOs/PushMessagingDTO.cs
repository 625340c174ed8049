/*
 * Push registration payload: messaging token, hardware serial and platform type, all strings with
 * camelCase wire names.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
	[DataContract]
	public class PushMessagingDTO
	{
		[DataMember (Name = "messagingToken")]
		public string MessagingToken { get; set; }

        [DataMember(Name = "hardwareSerial")]
        public string HarwareSerial { get; set; }

        [DataMember(Name = "platformType")]
        public string PlatformType { get; set; }
    }
}
