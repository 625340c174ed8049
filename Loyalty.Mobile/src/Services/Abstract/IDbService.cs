/*
 * Exposes the sqlite-net SQLiteConnection that repositories receive through their IDbService
 * constructor argument.
 */
using SQLite;

namespace Loyalty.Mobile.Services.Abstract
{
    public interface IDbService
    {
        SQLiteConnection Connection { get; }
    }
}
