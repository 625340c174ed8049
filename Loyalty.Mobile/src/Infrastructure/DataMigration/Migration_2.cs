/*
 * Migration 2 returns fourteen DROP TABLE IF EXISTS statements covering the locally stored tables,
 * including Cards, Stores, Indicators, Companies and the notification tables. The IF EXISTS clause
 * lets each statement succeed even where its table is already absent. The statements are
 * independent of one another, so their order in the array has no effect on the outcome.
 */
using System.Collections.Generic;

namespace Loyalty.Mobile.Infrastructure.DataMigration
{
    [Migration(2)]
    public class Migration_2 : IMigration
    {
        public IEnumerable<string> GetMigration()
        {
            return GetSqlMigrationScripts();
        }

        private IEnumerable<string> GetSqlMigrationScripts()
        {
            return new[]
            {
                "DROP TABLE IF EXISTS BurningBonuses;",
                "DROP TABLE IF EXISTS indicators;",
                "DROP TABLE IF EXISTS Cards;",
                "DROP TABLE IF EXISTS Stores;",
                "DROP TABLE IF EXISTS DiscountCardGroups;",
                "DROP TABLE IF EXISTS CardGroupRelationsTable;",
                "DROP TABLE IF EXISTS Companies;",
                "DROP TABLE IF EXISTS CardVisibilities;",
                "DROP TABLE IF EXISTS PushNotificationModel;",
                "DROP TABLE IF EXISTS MailingToCustomerModel;",
                "DROP TABLE IF EXISTS ImageUrlModels;",
                "DROP TABLE IF EXISTS NotificationModel;",
                "DROP TABLE IF EXISTS Properties;",
                "DROP TABLE IF EXISTS Regions;"
            };
        }
    }
}
