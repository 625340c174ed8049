/*
 * Describes an area with an id, a name and a domestic flag serialized under the member name
 * "is_domestic".
 */
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class AreaDTO
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember(Name = "is_domestic")]
        public bool IsDomestic { get; set; }
    }
}
