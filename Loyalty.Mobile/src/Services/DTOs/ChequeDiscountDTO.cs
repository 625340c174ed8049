/*
 * Receipt discount read as three decimals, Money, Bonus and Amount, each under its own name.
 */
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class ChequeDiscountDTO
    {
        [DataMember]
        public decimal Money { get; set; }

        [DataMember]
        public decimal Bonus { get; set; }

        [DataMember]
        public decimal Amount { get; set; }
    }
}
