/*
 * Promotion offer: an ID, a list of store ids and a list of offer strings. Either list stays null
 * when it is absent.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract(Name = "PromotionProgramOffer")]
    public class PromotionProgramOfferDTO
    {
        [DataMember]
        public virtual int ID { get; set; }

        [DataMember]
        public virtual IList<int> Stores { get; set; }

        [DataMember]
        public virtual IList<string> Offers { get; set; }
    }
}
