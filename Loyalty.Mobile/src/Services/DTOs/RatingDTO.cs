/*
 * An integer evaluation, plus an optional rating that stays null when "rating" is absent or null.
 */
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Loyalty.Mobile.Services.DTOs
{
    [DataContract]
    public class RatingDTO
    {
        [DataMember(Name = "evaluation")]
        public int Evaluation { get; set; }

        [DataMember(Name = "rating")]
        public double? Rating { get; set; }
    }
}
