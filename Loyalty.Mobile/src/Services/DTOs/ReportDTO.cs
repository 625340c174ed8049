/*
 * Three decimal totals (amount, amount to pay and paid money) under lowercase wire names; each is
 * 0 when absent.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class ReportDTO
    {
        [DataMember(Name = "amount")]
        public decimal Amount { get; set; }

        [DataMember(Name = "amounttopay")]
        public decimal AmountToPay { get; set; }

        [DataMember(Name = "paidmoney")]
        public decimal PaidMoney { get; set; }
    }
}
