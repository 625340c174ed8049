using System.Runtime.Serialization;

namespace Loyalty.Mobile.Services.DTOs
{
    /// <summary>
    /// Reason offered for a low product evaluation.
    /// </summary>
    [DataContract]
    public class LowEvaluationReasonDTO
    {
        [DataMember(Name = "index")]
        public byte Index { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }
    }
}
