/*
 * Migration 5 adds a nullable varchar ErrorCorrectionLevel column to OneTimeCodes. Existing rows
 * hold NULL, so no default is needed.
 */
using System.Collections.Generic;

namespace Loyalty.Mobile.Infrastructure.DataMigration
{
    [Migration(5)]
    public class Migration_5 : IMigration
    {
        public IEnumerable<string> GetMigration()
        {
            return GetSqlMigrationScripts();
        }

        private IEnumerable<string> GetSqlMigrationScripts()
        {
            return new[]
            {
                "Alter table OneTimeCodes add column ErrorCorrectionLevel varchar NULL;"
            };
        }
    }
}
