/*
 * Migration 6 adds a nullable varchar Uid column to Stores. Existing rows hold NULL until a value
 * is written.
 */
using System.Collections.Generic;

namespace Loyalty.Mobile.Infrastructure.DataMigration
{
    [Migration(6)]
    public class Migration_6 : IMigration
    {
        public IEnumerable<string> GetMigration()
        {
            return GetSqlMigrationScripts();
        }

        private IEnumerable<string> GetSqlMigrationScripts()
        {
            return new[]
            {
                "Alter table Stores add column Uid varchar NULL;"
            };
        }
    }
}
