using System.Linq;
using SQLite;

namespace MobileTime_vNext.Data
{
    /// <summary>
    /// The app's local database: what the worker's jobs, tasks, mileage and contacts left on the
    /// phone. One sqlite file in the app's data folder.
    /// </summary>
    public class AppDatabase
    {
        readonly SQLiteConnection db;

        public AppDatabase(string path)
        {
            db = new SQLiteConnection(path);
        }

        /// <summary>
        /// Empties every table.
        /// </summary>
        public void DeleteAll()
        {
            foreach (var map in db.TableMappings.ToList())
                db.DeleteAll(map);
        }
    }
}
