/*
 * Migration 1 returns one SQL statement that adds a non-null IsVirtual BIT column to Cards.
 * Existing rows default to 0.
 */
using System.Collections.Generic;

namespace Loyalty.Mobile.Infrastructure.DataMigration
{
    [Migration(1)]
    public class Migration_1 : IMigration
    {
        public IEnumerable<string> GetMigration()
        {
            return GetSqlMigrationScripts();
        }

        private IEnumerable<string> GetSqlMigrationScripts()
        {
            return new[]
            {
                "Alter table Cards add column IsVirtual BIT NOT NULL DEFAULT(0)"
            };
        }
    }
}
