/*
 * Brings the database up to the highest version among this assembly's migration types. Migrations
 * are found once by reflection and cached: each is a type with a MigrationAttribute that Activator
 * can create and that implements IMigration. The current version is read from MigrationRepository
 * and cached as well. MigrateToUpToDate applies each missing version in order, while
 * SetMigrationIsUpToDate records the highest version without running anything.
 */
using System;
using System.Linq;
using System.Reflection;
using Loyalty.Mobile.Extensions;
using Loyalty.Mobile.DAL.Repositories;
using Loyalty.Mobile.Services.Abstract;
using Loyalty.Mobile.Infrastructure.DataMigration;
using Loyalty.Mobile.Infrastructure;
using System.Collections.Generic;
using Loyalty.Mobile.ViewModels.Extensions;

namespace Loyalty.Mobile.Services
{
    public class DataMigrationService
    {
        MigrationRepository _migrationRepository;

        #region -- Private helpers --

        private List<(IMigration migration, int value)> _cachedMigrations;
        /// <summary>
        /// Reflection runs only on first access; later reads reuse the same list.
        /// </summary>
        private List<(IMigration migration, int value)> _migrations => _cachedMigrations ?? (_cachedMigrations = GetMigrations());

        private int? _cachedCurrentMigration;
        private int _currentMigration
        {
            get
            {
                if (_cachedCurrentMigration != null)
                    return _cachedCurrentMigration.Value;

                // Reads the stored version once. SetMigrationIsUpToDate is the only member that
                // refreshes this cache.
                return (_cachedCurrentMigration = _migrationRepository.GetCurrentMigrationVersion()).Value;
            }
        }
        #endregion

        #region -- Constructor --
        public DataMigrationService(
            MigrationRepository migrationRepository)
        {
            _migrationRepository = migrationRepository;
        }
        #endregion

        #region -- Public helpers --
        public void MigrateToUpToDate()
        {
            // Max throws when there are no migration types, so at least one must exist.
            var maxMigrationVersion = _migrations.Max(x => x.value);

            if (_currentMigration == maxMigrationVersion)
                return;

            // Walks every version number from current plus one up to max. For example, current 2
            // and max 5 with types for 3 and 5 runs 3, skips 4 and runs 5.
            for (int i = _currentMigration + 1; i <= maxMigrationVersion; i++)
            {
                // If two types share a version, the first one found is used.
                var migration = _migrations.FirstOrDefault(x => x.value == i);

                // FirstOrDefault returns the default tuple when no type has version i, and that
                // tuple matches (null, 0).
                if (migration is (null, 0))
                    continue;

                // migrate

                new Action(() => _migrationRepository.Migrate(migration.migration.GetMigration(), i))
                    .WithTry(null, ex =>
                        {
                            // if migration sql statement is null
                            _migrationRepository.SetMigrationVersion(i);
                        });
            }
        }


        public void SetMigrationIsUpToDate()
        {
            var maxMigrationVersion = _migrations.Max(x => x.value);

            if (_currentMigration == maxMigrationVersion)
                return; // already satandart

            // Records the top version without running any migration bodies. The cache is then
            // updated so later reads agree.
            _migrationRepository.SetMigrationVersion(maxMigrationVersion);

            _cachedCurrentMigration = maxMigrationVersion;
        }

        #endregion

        #region -- Private helpers --

        private List<(IMigration migration, int value)> GetMigrations()
        {
            return typeof(DataMigrationService)
                .Assembly
                .GetTypes()
                .Aggregate(new List<(IMigration migration, int value)>(), (curr, next) =>
                {
                    // Types without the attribute are skipped. More than one attribute on a type
                    // makes SingleOrDefault throw.
                    if (!(next.GetCustomAttributes(typeof(MigrationAttribute), false).SingleOrDefault() is MigrationAttribute attr))
                        return curr;

                    // Activator needs a public parameterless constructor. Types that do not
                    // implement IMigration are skipped.
                    if (!(Activator.CreateInstance(next) is IMigration migration))
                        return curr;

                    curr.Add((migration, attr.MigrationVersion));
                    return curr;
                });
        }

        #endregion
    }
}
