/*
 * Store record with id, name, closed flag, address, two optional decimal values, a mode object and
 * a uid. StorePropertyDTO extends the mode's base type with an id and a position.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract(Name = "Store")]
    public class StoreDTO
    {
        [DataMember]
        public virtual long ID { get; set; }

        [DataMember]
        public virtual string Name { get; set; }

        [DataMember]
        public virtual bool IsClosed { get; set; }

        [DataMember]
        public virtual string Address { get; set; }

        /// <summary>
        /// MapX and MapY are nullable, so null or missing values stay null instead of becoming 0.
        /// </summary>
        [DataMember]
        public virtual decimal? MapX { get; set; }

        [DataMember]
        public virtual decimal? MapY { get; set; }

        [DataMember(Name = "mode")]
        public virtual StoreBasePropertyDTO Mode { get; set; }

        [DataMember (Name = "uid")]
        public virtual string Uid { get; set; }
    }

    public class StorePropertyDTO : StoreBasePropertyDTO
    {
        public virtual long Id { get; set; }

        public int Position { get; set; }
    }
}
