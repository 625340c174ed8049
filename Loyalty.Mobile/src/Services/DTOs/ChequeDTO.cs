/*
 * Wire shape of a purchase receipt: store, lines, bonus, discounts, totals and low-evaluation
 * reasons. Under [DataContract], only [DataMember] members are mapped, and each uses its property
 * name unless Name is given.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Loyalty.Mobile.Enums;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class ChequeDTO
    {
        [DataMember]
        public virtual string StoreName { get; set; }

        [DataMember]
        public virtual string StoreAddress { get; set; }

        [DataMember]
        public virtual IList<ChequeLineDTO> ChequeLines { get; set; }

        [DataMember]
        public virtual ChequeBonusDTO Bonus { get; set; }

        /// <summary>
        /// Bonus and Discounts are nested objects and stay null when the payload omits them.
        /// </summary>
        [DataMember]
        public virtual ChequeDiscountDTO Discounts { get; set; }

        [DataMember]
        public virtual decimal Amount { get; set; }

        [DataMember]
        public decimal Payment { get; set; }

        [DataMember]
        public virtual long ID { get; set; }

        [DataMember]
        public virtual System.DateTime DateTime { get; set; }

        [DataMember]
        public virtual ChequeTypes Type { get; set; }

        [DataMember]
        public virtual decimal PaymentGiftCard { get; set; }

		/// <summary>
		/// The only member here with an explicit lowercase wire name.
		/// </summary>
		[DataMember(Name = "lowevaluationreasons")]
		public System.Collections.Generic.IEnumerable<LowEvaluationReasonDTO> LowEvaluationReasons { get; set; }
	}

}
