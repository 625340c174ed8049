/*
 * Holds one name/value preset property of a store, linked by StoreId; StoreRepository loads these
 * into StoreModel.PresetProperties and deletes them with their store.
 */
using Loyalty.Mobile.DAL.Model.Abstract;
using SQLite;

namespace Loyalty.Mobile.DAL.Model
{
    [Table("PresetStoreProperties")]
    public class PresetStorePropertyModel : IEntity
    {
        [PrimaryKey, AutoIncrement]
        public long? Id { get; set; }

        public string Name { get; set; }

        public string Value { get; set; }

        public string PresetPropertyType { get; set; }

        public long StoreId { get; set; }
    }
}
