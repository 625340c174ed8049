/*
 * Migration 3 adds a non-null integer BonusAccuracy column to Indicators. The DEFAULT(0) clause
 * gives existing rows a value, which NOT NULL needs when a column is added.
 */
using System.Collections.Generic;

namespace Loyalty.Mobile.Infrastructure.DataMigration
{
    [Migration(3)]
    public class Migration_3 : IMigration
    {
        public IEnumerable<string> GetMigration()
        {
            return GetSqlMigrationScripts();
        }

        private IEnumerable<string> GetSqlMigrationScripts()
        {
            return new[]
            {
                "Alter table Indicators add column BonusAccuracy INT NOT NULL DEFAULT(0)"
            };
        }
    }
}
