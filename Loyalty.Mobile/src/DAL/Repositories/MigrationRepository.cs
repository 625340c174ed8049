/*
 * Keeps a schema version in its own table: it reads the latest recorded version, runs a batch of
 * SQL commands and then records the new version, and tests SQL preconditions. The table is seeded
 * with version 0 when it is first created.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using SQLiteNetExtensions.Extensions;
using Loyalty.Mobile.DAL.Model;
using Loyalty.Mobile.Services.Abstract;

namespace Loyalty.Mobile.DAL.Repositories
{
    public class MigrationRepository : Repository<MigrationModel>
    {
        public MigrationRepository(IDbService dbService) : base(dbService)
        {
        }

        /// <summary>
        /// Returns the Version of the row with the highest Id, so the most recently added record
        /// wins.
        /// </summary>
        public int GetCurrentMigrationVersion()
        {
            var sql = $"SELECT Version FROM {mDbProvider.Connection.Table<MigrationModel>().Table.TableName} " +
                      $"ORDER BY Id DESC LIMIT 1";

            return mDbProvider.Connection.CreateCommand(sql).ExecuteScalar<int>();
        }

        /// <summary>
        /// Commands run one by one in the given order; if one throws, the version is not recorded.
        /// </summary>
        public void Migrate(IEnumerable<string> commands, int version)
        {
            foreach (var command in commands)
            {
                mDbProvider.Connection.CreateCommand(command).ExecuteNonQuery();
            }

            SetMigrationVersion(version);
        }

        public void SetMigrationVersion(int version)
        {
            var model = new MigrationModel { Version = version };
            mDbProvider.Connection.InsertOrReplace(model);
        }

        /// <summary>
        /// True when the first column of the query's first row is non-null.
        /// </summary>
        public bool CheckPrecondition(string precondition)
        {
            var result = mDbProvider.Connection.CreateCommand(precondition).ExecuteScalar<string>();
            return result != null;
        }

        protected override void TableCreationHandler()
        {
            var migrationModel = new MigrationModel { Version = 0 };
            mDbProvider.Connection.InsertOrReplace(migrationModel);
        }
    }
}
