/*
 * One-time code to display, with its format, its value, a validity countdown and an error
 * correction level.
 */
using System.Runtime.Serialization;
using Loyalty.Mobile.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class OneTimeCodeDTO
    {
        [DataMember(Name = "CodeType")]
        public CodeFormat CodeType { get; set; }

        [DataMember(Name = "Code")]
        public string Code { get; set; }

        /// <summary>
        /// The wire name "Validity" maps to CountDown, an int that is 0 when absent.
        /// </summary>
        [DataMember(Name = "Validity")]
        public int CountDown { get; set; }

        [DataMember(Name = "error_correction_level")]
        public string ErrorCorrectionLevel { get; set; }
    }
}
