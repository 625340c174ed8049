using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// Product found by the price checker; prices arrive as text.
    /// </summary>
    [DataContract]
    public class PricecheckerResultDTO
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string OrdinaryPrice { get; set; }

        [DataMember]
        public string GiftPrice { get; set; }
    }
}
