/*
 * Id–name pair used in PropertyDTO.Values; its Id is an int, unlike PropertyDTO's string Id.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class PropertyValueDTO
    {
        [DataMember]
        public virtual int Id { get; set; }

        [DataMember]
        public virtual string Name { get; set; }
    }
}
