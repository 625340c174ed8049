/*
 * Registration result: a token read from "Token" into LoyaltyToken, and a URL under its own
 * property name.
 */
using System.Runtime.Serialization;
using Loyalty.Mobile.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class SuccessRegistrationDTO
    {
        [DataMember(Name = "Token")]
        public string LoyaltyToken { get; set; }

        [DataMember]
        public string LoyaltyUrl { get; set; }
    }
}
