/*
 * One selectable feedback reason; the wire name "description" feeds the Caption property.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class FeedbackReasonDTO
    {
        [DataMember(Name = "index")]
        public byte Index { get; set; }

        [DataMember(Name = "description")]
        public string Caption { get; set; }
    }
}
