/*
 * Maps an area row in the Areas table; Id is a plain primary key without AutoIncrement, so the
 * caller must supply it.
 */
using Loyalty.Mobile.DAL.Model.Abstract;
using SQLite;

namespace Loyalty.Mobile.DAL.Model
{
    [Table("Areas")]
    public class AreaModel : IEntity
    {
        [PrimaryKey]
        public long? Id { get; set; }

        public string Name { get; set; }

        public bool IsDomestic { get; set; }
    }
}
