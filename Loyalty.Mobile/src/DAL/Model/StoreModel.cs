/*
 * Maps a Stores row with a required Name, decimal coordinates, a favorite flag and area and
 * locality Ids.
 */
using Loyalty.Mobile.DAL.Model.Abstract;
using SQLite;
using System.Collections.Generic;

namespace Loyalty.Mobile.DAL.Model
{
    [Table("Stores")]
    public class StoreModel : IEntity
    {
        [PrimaryKey]
        public long? Id { get; set; }

        [NotNull]
        public string Name { get; set; }

        public string Address { get; set; }

        public decimal CoordX { get; set; }

        public decimal CoordY { get; set; }

        public bool IsFavorite { get; set; }

        public long AreaId { get; set; }

        public long LocalityId { get; set; }

        /// <summary>
        /// Ignore keeps this list out of the Stores table; StoreRepository loads it from the preset
        /// property repository and saves it back per store.
        /// </summary>
        [Ignore]
        public IList<PresetStorePropertyModel> PresetProperties { get; set; }

        public string Uid { get; set; }
    }
}
