/*
 * Coupon record with id, timestamp, subject, body, read flag and a number string. Its contract
 * name "Mailing" is the same one NotificationRefDTO uses.
 */
using System.Runtime.Serialization;
using Loyalty.Mobile.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract(Name = "Mailing")]
    public class CouponDTO
    {
        [DataMember]
        public virtual int ID { get; set; }

        [DataMember]
        public virtual System.DateTime DateTime { get; set; }

        [DataMember]
        public virtual string Subject { get; set; }

        [DataMember]
        public virtual string Message { get; set; }

        [DataMember]
        public virtual bool IsRead { get; set; }

        /// <summary>
        /// Number is text, so leading zeros or letters pass through unchanged.
        /// </summary>
        [DataMember]
        public virtual string Number { get; set; }
    }
}
