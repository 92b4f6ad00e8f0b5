/*
 * Hands out a connection to the app's local SQLite database.
 */
using SQLite;

namespace EvnoTor.Routes.Mobile.DependencyServices
{
    public interface ISQLiteService
    {
        SQLiteConnection GetConnection();
    }
}
