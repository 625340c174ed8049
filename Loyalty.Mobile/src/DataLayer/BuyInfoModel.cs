/*
 * Maps one purchase record between JSON keys and a SQLite table row, with an optional link to a
 * user through UserId.
 */
using Newtonsoft.Json;

using SQLite;
using SQLiteNetExtensions.Attributes;

namespace Loyalty.Mobile.DataLayer
{
    public class BuyInfoModel: DisposableData
    {
        [JsonProperty("id")]
        [PrimaryKey]
        public int Id { get; set; }

        [JsonProperty("id_user")]
        [ForeignKey(typeof(UserInfoModel))]
        public int? UserId { get; set; }

        /// <summary>
        /// Filled from UserId by SQLite-Net Extensions relationship loading and left out of JSON,
        /// so only id_user is exchanged.
        /// </summary>
        [JsonIgnore]
        [ManyToOne]
        public UserInfoModel User { get; set; }

        [JsonProperty("cost")]
        public float Cost { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }
    }
}
