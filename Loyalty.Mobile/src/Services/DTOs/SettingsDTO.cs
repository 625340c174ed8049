/*
 * Application settings read from the payload: visibility switches, code display options, feedback
 * limits and a support phone number. Members marked DefaultValue with
 * DefaultValueHandling.Populate take that default when their key is missing, so a payload without
 * "IsVisibleCoupons" yields true instead of false.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Plugin.Settings.Abstractions;
using System.ComponentModel;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class SettingsDTO
    {
        [DefaultValue(true)]
        [DataMember(Name = "IsVisibleCoupons")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsVisibleCoupons { get; set; }

        [DefaultValue(false)]
        [DataMember(Name = "IsVisibleFavoriteItems")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsVisibleFavoriteItems { get; set; }

        [DefaultValue(true)]
        [DataMember(Name = "is_store_name_available")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool IsStoreNameAvailable { get; set; }

        /// <summary>
        /// CodeType and ErrorCorrectionLevel have no default attribute, so both stay null when
        /// absent.
        /// </summary>
        [DataMember(Name = "code_type")]
        public string CodeType { get; set; }

        [DataMember(Name = "error_correction_level")]
        public string ErrorCorrectionLevel { get; set; }

        /// <summary>
        /// A missing "pricechecker_enabled" gives false, the same as a bool without the attribute;
        /// an explicit true still wins.
        /// </summary>
        [DefaultValue(false)]
        [DataMember(Name = "pricechecker_enabled")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool PricecheckerEnabled { get; set; }

        /// <summary>
        /// Both attachment limits are plain ints and become 0 when the payload omits them.
        /// </summary>
        [DataMember(Name = "feedbackattachmentscount")]
        public int FeedbackAttachmentsCount { get; set; }

        [DataMember(Name = "feedbackattachmentkbytescount")]
        public int FeedbackAttachmentKBytesCount { get; set; }

        [DefaultValue(false)]
        [DataMember(Name = "feedbackenabled")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public bool FeedbackEnabled { get; set; }

        /// <summary>
        /// DefaultValue(null) with Populate gives a missing key the same null a plain string would
        /// get; a value in the payload still wins.
        /// </summary>
        [DefaultValue(null)]
        [DataMember(Name = "feedbackdescription")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string FeedbackDescription { get; set; }

        [DefaultValue(null)]
        [DataMember(Name = "supportphonenumber")]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public string SupportPhoneNumber { get; set; }
    }
}
