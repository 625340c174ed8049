/*
 * Feedback sent by the customer: a reason index, a callback flag, an optional store, the text and
 * the attachments.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class FeedbackDTO
    {
        [DataMember(Name = "reasontype")]
        public virtual byte ReasonType { get; set; }

        [DataMember(Name = "callbackrequest")]
        public virtual bool CallbackRequest { get; set; }

        /// <summary>
        /// Nullable, so feedback can omit the store; by default Json.NET writes it as "storeid":
        /// null.
        /// </summary>
        [DataMember(Name = "storeid")]
        public virtual long? StoreID { get; set; }

        [DataMember(Name = "content")]
        public virtual string Content { get; set; }

        [DataMember(Name = "attachments")]
        public virtual IEnumerable<FeedbackAttachmentDTO> Attachments { get; set; }
    }
}
