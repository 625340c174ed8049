using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// Bonuses of one receipt: accrued, taken back and paid.
    /// </summary>
    [DataContract]
    public class ChequeBonusDTO
    {
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public decimal Inc { get; set; }

        [DataMember]
        public decimal Dec { get; set; }

        [DataMember]
        public decimal Pay { get; set; }
    }
}
