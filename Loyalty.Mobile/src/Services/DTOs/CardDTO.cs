using System;
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// Loyalty card as returned by the server; mapped to CardModel.
    /// </summary>
    [DataContract]
    public class CardDTO
    {
        /// <summary>
        /// Every property below is a DataMember with no Name, so its JSON key is the property name
        /// and renaming one changes what the server must send.
        /// </summary>
        [DataMember]
        public long ID { get; set; }

        [DataMember]
        public string Number { get; set; }

        [DataMember]
        public bool IsActive { get; set; }

        [DataMember]
        public bool IsBlocked { get; set; }

        [DataMember]
        public bool CanPayBonuses { get; set; }

        [DataMember]
        public bool CanAccrualBonuses { get; set; }

        [DataMember]
        public string ReasonBlocking { get; set; }

        /// <summary>
        /// Nullable, unlike ExpirationDate, so this date alone can hold no value at all.
        /// </summary>
        [DataMember]
        public DateTime? ActivationDate { get; set; }

        [DataMember]
        public DateTime ExpirationDate { get; set; }

        [DataMember]
        public bool IsVirtual { get; set; }
    }
}
