/*
 * One line of a receipt: item name, quantity, amounts, discounts and an optional rating object.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract(Name = "ChequeLine")]
    public class ChequeLineDTO
    {
        /// <summary>
        /// Sent as lowercase "id"; the other members keep their property names except Rating.
        /// </summary>
        [DataMember(Name = "id")]
        public virtual long Id { get; set; }

        [DataMember]
        public virtual string Name { get; set; }

        [DataMember]
        public virtual decimal Quantity { get; set; }

        [DataMember]
        public virtual ChequeDiscountDTO Discounts { get; set; }

        [DataMember]
        public virtual decimal Amount { get; set; }

        [DataMember]
        public virtual decimal Discount { get; set; }

        [DataMember]
        public virtual decimal Payment { get; set; }

        /// <summary>
        /// Nested RatingDTO under "rating"; it stays null when the payload omits it.
        /// </summary>
        [DataMember(Name = "rating")]
        public virtual RatingDTO Rating { get; set; }

    }
}
