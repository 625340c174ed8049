/*
 * Maps a locality row; AreaId holds the Id of an AreaModel, the same link StoreModel keeps next to
 * its LocalityId.
 */
using Loyalty.Mobile.DAL.Model.Abstract;
using SQLite;

namespace Loyalty.Mobile.DAL.Model
{
    [Table("Localities")]
    public class LocalityModel : IEntity
    {
        [PrimaryKey]
        public long? Id { get; set; }

        public string Name { get; set; }

        public bool IsDomestic { get; set; }

        public long AreaId { get; set; }
    }
}
