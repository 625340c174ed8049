/*
 * Evaluation of one product on one receipt, with lowercase wire names.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class EvaluationDTO
    {
        [DataMember(Name = "chequeid")]
        public long ChequeId { get; set; }

        [DataMember(Name = "productid")]
        public long ProductId { get; set; }

        /// <summary>
        /// Evaluation and Reason are bytes, so a JSON number outside 0–255 fails to deserialize.
        /// </summary>
        [DataMember(Name = "evaluation")]
        public byte Evaluation { get; set; }

        [DataMember(Name = "reason")]
        public byte Reason { get; set; }

        [DataMember(Name = "comment")]
        public string Comment { get; set; }
    }
}
