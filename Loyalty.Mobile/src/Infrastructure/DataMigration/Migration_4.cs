/*
 * Migration 4 returns two statements that add non-null integer AreaId and LocalityId columns to
 * Stores, each defaulting to 0. This migration class is internal, while the others are public.
 */
using System.Collections.Generic;

namespace Loyalty.Mobile.Infrastructure.DataMigration
{
    [Migration(4)]
    internal class Migration_4 : IMigration
    {
        public IEnumerable<string> GetMigration()
        {
            return GetSqlMigrationScripts();
        }
        
        private IEnumerable<string> GetSqlMigrationScripts()
        {
            return new[]
            {
                "Alter table Stores add column AreaId INT NOT NULL DEFAULT(0);",
                "Alter table Stores add column LocalityId INT NOT NULL DEFAULT(0);"
            };
        }
    }
}
