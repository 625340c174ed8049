/*
 * With no Table attribute, sqlite-net names this table MigrationModel; each row holds a Version.
 */
using Loyalty.Mobile.DAL.Model.Abstract;
using SQLite;

namespace Loyalty.Mobile.DAL.Model
{
    public class MigrationModel : IEntity
    {
        [PrimaryKey]
        public long? Id { get; set; }

        public int Version { get; set; }
    }
}
