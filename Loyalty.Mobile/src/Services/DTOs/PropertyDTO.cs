/*
 * Description of one customer field: id, name, description, type, required and read-only flags, a
 * pattern string, the current value and a list of id–name values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Loyalty.Mobile.Enums;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract(Name = "CustomerFields")]
    public class PropertyDTO
    {
        [DataMember]
        public virtual string Id { get; set; }

        [DataMember]
        public virtual string Name { get; set; }

        [DataMember]
        public virtual string Description { get; set; }

        [DataMember]
        public virtual PropertyTypes Type { get; set; }

        [DataMember]
        public virtual bool IsRequired { get; set; }

        [DataMember]
        public virtual bool ReadOnly { get; set; }

        [DataMember]
        public virtual string Pattern { get; set; }

        /// <summary>
        /// Value is typed object, so Json.NET yields a primitive for a scalar and a JToken such as
        /// JObject or JArray for nested JSON.
        /// </summary>
        [DataMember]
        public virtual object Value { get; set; }

        [DataMember]
        public virtual List<PropertyValueDTO> Values { get; set; }
    }
}
