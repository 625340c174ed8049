/*
 * Supplies a migration as a sequence of strings.
 */
using System.Collections.Generic;

namespace Loyalty.Mobile.Infrastructure.DataMigration
{
    public interface IMigration
    {
        IEnumerable<string> GetMigration();
    }
}
