/*
 * Entry with an id, a name, advertising text and accrual points.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class PointDTO
    {
        /// <summary>
        /// Id is a public field rather than a property; DataMember still maps it.
        /// </summary>
        [DataMember]
        public long Id;

        [DataMember]
        public string Name { get; set; }


        [DataMember]
        public string AdvertisingText { get; set; }

        [DataMember]
        public int AccrualPoints { get; set; }
    }
}
