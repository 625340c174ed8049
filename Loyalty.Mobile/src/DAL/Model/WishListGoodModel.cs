/*
 * Maps one wish-list entry with an auto-assigned Id and a required Name and Quantity.
 */
using Loyalty.Mobile.DAL.Model.Abstract;
using SQLite;

namespace Loyalty.Mobile.DAL.Model
{
    [Table("Wishes")]
    public class WishListGoodModel : IEntity
    {
        [PrimaryKey, AutoIncrement] 
        public long? Id { get; set; }
        
        [NotNull]
        public string Name { get; set; }
        
        [NotNull]
        public int Quantity { get; set; }
        
        /// <summary>
        /// Stored under the column name Done, so raw SQL must say Done, not IsGotten.
        /// </summary>
        [Column("Done")]
        public bool IsGotten { get; set; }

    }
}
