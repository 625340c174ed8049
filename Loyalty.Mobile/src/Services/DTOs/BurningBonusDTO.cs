using System;
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// Bonuses that expire at DateTime.
    /// </summary>
    [DataContract]
    public class BurningBonusDTO
    {
        [DataMember]
        public DateTime DateTime { get; set; }

        [DataMember]
        public decimal Bonus { get; set; }
    }
}
