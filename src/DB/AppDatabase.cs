/*
 * Opens one async SQLite connection at the given path and hands it to both the menu and story
 * table helpers.
 */
namespace ComedyStory.DB
{
    public class AppDatabase
    {
        readonly SQLite.SQLiteAsyncConnection database;

        public MenuDB MenuDB;
        public StoryDB StoryDB;
        public AppDatabase(string path)
        {
            // In sqlite-net, the second argument stores DateTime values as ticks.
            database = new SQLite.SQLiteAsyncConnection(path, true);
            MenuDB = new MenuDB(database);
            StoryDB = new StoryDB(database);
        }
    }
}
