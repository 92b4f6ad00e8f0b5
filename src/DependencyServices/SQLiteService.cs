using System;
using System.IO;
using EvnoTor.Routes.Mobile.DependencyServices;
using SQLite;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLiteService))]
namespace EvnoTor.Routes.Mobile.DependencyServices
{
    /// <summary>
    /// The app's local database, in the user's local application data folder.
    /// </summary>
    public class SQLiteService : ISQLiteService
    {
        public SQLiteConnection GetConnection()
        {
            var folder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            return new SQLiteConnection(Path.Combine(folder, "EvnoTorRoutes.db3"));
        }
    }
}
