using System;
using System.Runtime.Serialization;
using Loyalty.Mobile.Enums;

namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// One bonus transaction; ChequeID is null for transactions without a receipt.
    /// </summary>
    [DataContract]
    public class BonusDTO
    {
        [DataMember]
        public long? ChequeID { get; set; }

        [DataMember]
        public DateTime DateTime { get; set; }

        [DataMember]
        public TransactionType Type { get; set; }

        [DataMember]
        public decimal Bonus { get; set; }

        [DataMember]
        public DateTime? ValidDateTime { get; set; }

        [DataMember]
        public DateTime? DelayDateTime { get; set; }
    }
}
