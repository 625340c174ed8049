/*
 * Set of decimal indicator values with a currency sign, plus an integer read from
 * "bonus_accuracy". All the other members use their property names as wire names.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract(Name = "Indicator")]
    public class IndicatorDTO
    {
        [DataMember]
        public virtual string CurrencySign { get; set; }

        [DataMember]
        public virtual decimal Rate { get; set; }

        [DataMember]
        public virtual decimal Amount { get; set; }

        [DataMember]
        public virtual decimal Inc { get; set; }

        /// <summary>
        /// IgnoreDataMember keeps Dec out of both reading and writing, so it stays 0 unless code
        /// sets it.
        /// </summary>
        [IgnoreDataMember]
        public virtual decimal Dec { get; set; }

        [DataMember]
        public virtual decimal Pay { get; set; }

        [DataMember]
        public virtual decimal Rtm { get; set; }

        [DataMember]
        public virtual decimal Deferred { get; set; }

        [DataMember]
        public virtual decimal SavedMoneyAmount { get; set; }

        [DataMember(Name = "bonus_accuracy")]
        public virtual int BonusAccuracy { get; set; }
    }

}
