/*
 * Carries a single boolean that is read from or written to the JSON property "useCaptcha".
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Loyalty.Mobile.Models.CaptchaModel
{  
    [DataContract]
    public class CaptchaModel
    {
        [DataMember]
        [JsonProperty("useCaptcha")]
        public bool UseCaptcha { get; set; }

    }   

}
