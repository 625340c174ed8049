/*
 * Opens one SQLite database file in the app's personal folder when the type is first used, and
 * hands that same connection to every caller through Connection.
 */
using Loyalty.Mobile.Services.Abstract;
using SQLite;
using System;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(Loyalty.Mobile.JALLEVIO.Droid.DependencyServices.DbService))]
namespace Loyalty.Mobile.JALLEVIO.Droid.DependencyServices
{
    [Android.Runtime.Preserve(AllMembers = true)]
    internal class DbService : IDbService
    {
        static SQLiteConnection mSQLiteConnection;

        static DbService()
        {
            string sqliteFilename = "loyalty_mobile.db";
            string libraryPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string path = Path.Combine(libraryPath, sqliteFilename);

            // Creates the file if it is absent; FullMutex serializes access so the one shared
            // connection can be used from several threads.
            mSQLiteConnection = new SQLiteConnection(path, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
        }

        public SQLiteConnection Connection
        {
            get
            {
                return mSQLiteConnection;
            }
        }
    }
}
