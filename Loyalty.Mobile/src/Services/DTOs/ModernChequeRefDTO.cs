/*
 * Receipt reference that reuses ChequeDTO and restates several of its members with lowercase wire
 * names. It adds paid money, discount and accrued bonus.
 */
using System;
using System.Runtime.Serialization;
using Loyalty.Mobile.Enums;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class ModernChequeRefDTO : ChequeDTO
    {
        /// <summary>
        /// A new Id alongside the inherited ID. Both are data members, so the contract carries "id"
        /// and "ID" as separate keys.
        /// </summary>
        [DataMember(Name = "id")]
        public virtual long Id { get; set; }

        [DataMember(Name = "datetime")]
        public override DateTime DateTime { get ; set ; }


        [DataMember(Name = "storeaddress")]
        public override string StoreAddress { get; set; }

        [DataMember(Name = "type")]
        public override ChequeTypes Type { get; set; }

        [DataMember(Name = "amount")]
        public override decimal Amount { get; set; }

        [DataMember(Name = "paidmoney")]
        public decimal PaidMoney { get; set; }

        [DataMember(Name = "discount")]
        public decimal Discount { get; set; }

        [DataMember(Name = "accrualbonus")]
        public decimal AccrualBonus { get; set; }
    }
}
