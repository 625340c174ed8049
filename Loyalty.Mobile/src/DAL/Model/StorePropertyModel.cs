/*
 * Holds a named property of a store with a Position and the owning StoreId; StoreRepository
 * deletes these rows when their store is removed.
 */
using Loyalty.Mobile.DAL.Model.Abstract;
using SQLite;

namespace Loyalty.Mobile.DAL.Model
{
    [Table("StoreProperties")]
    public class StorePropertyModel : IEntity
    {
        [PrimaryKey, AutoIncrement]
        public long? Id { get; set; }

        [NotNull]
        public string Name { get; set; }

        public string Value { get; set; }

        public int Position { get; set; }

        public long StoreId { get; set; }
    }
}
