/*
 * One file attached to feedback: its name and its raw bytes, which Json.NET carries as a base64
 * string.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class FeedbackAttachmentDTO
    {
        [DataMember(Name = "filename")]
        public virtual string Filename { get; set; }

        [DataMember(Name = "binarydata")]
        public virtual byte[] BinaryData { get; set; }
    }
}
