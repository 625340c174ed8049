/*
 * Locality read from the server; only IsDomestic has an explicit wire name, the snake-case
 * is_domestic.
 */
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class LocalityDTO
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember(Name = "is_domestic")]
        public bool IsDomestic { get; set; }
    }
}
