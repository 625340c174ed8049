/*
 * Verification limits: a lifetime and a count of verification tries, both ints that are 0 when
 * absent.
 */
using System.Runtime.Serialization;
using Loyalty.Mobile.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class VerificationCodeDTO
    {
        [DataMember]
        public int LifeTime { get; set; }

        [DataMember]
        public int TryCountVerification { get; set; }
    }
}
