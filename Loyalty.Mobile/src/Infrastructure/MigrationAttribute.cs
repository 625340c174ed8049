/*
 * Defines an attribute that carries an integer migration version, which is read back through its
 * MigrationVersion property.
 */
using System;
using System.Runtime.ExceptionServices;
using SQLite;
using Xamarin.Essentials;

namespace Loyalty.Mobile.Infrastructure
{
    public class MigrationAttribute: Attribute
    {
        public MigrationAttribute(
            int migrationVersion)
        {
            MigrationVersion = migrationVersion;
        }

        public int MigrationVersion { get;  }
    }
}
