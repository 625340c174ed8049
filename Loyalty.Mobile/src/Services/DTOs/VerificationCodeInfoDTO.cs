/*
 * Result of checking a verification code: tokens, customer fields as PropertyDTO entries, a URL, a
 * card flag and card activity.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class VerificationCodeInfoDTO
    {
        /// <summary>
        /// Three tokens whose wire names "Token", "RegistrationToken" and "MPServerToken" differ
        /// from their property names.
        /// </summary>
        [DataMember(Name = "Token")]
        public string LoyaltyToken { get; set; }

        [DataMember(Name = "RegistrationToken")]
        public string LoyaltyRegistrationToken { get; set; }

        [DataMember(Name = "MPServerToken")]
        public string MpServerToken { get; set; }

        [DataMember]
        public IEnumerable<PropertyDTO> Customer { get; set; }

		[DataMember]
		public string LoyaltyUrl { get; set; }

        [DataMember]
        public bool ExistDiscountCard { get; set; }

        [DataMember(Name = "cardactivity")]
        public CardActivityDTO CardActivity { get; set; }
    }
}
