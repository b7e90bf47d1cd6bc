/*
 * Reads and writes MenuModel rows on a shared async SQLite connection, creating the table when
 * built. Saving is an upsert: a nonzero LocalId updates at once; otherwise the row is matched by
 * ServerId and then updated or inserted, so a server menu saved twice stays one row.
 */
using ComedyStory.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ComedyStory.DB
{
    public class MenuDB
    {
        readonly SQLite.SQLiteAsyncConnection database;


        public MenuDB(SQLite.SQLiteAsyncConnection database)
        {
            this.database = database;
            // Blocks the constructing thread until the table exists, so later queries in this
            // class can rely on it.
            database.CreateTableAsync<MenuModel>().Wait();
        }

        public Task<List<MenuModel>> GetMenusAync()
        {

                return database.Table<MenuModel>().ToListAsync();
           
        }

        public async Task<int> SaveItemAsync(MenuModel menu)
        {

            // A nonzero LocalId is taken to mean the row is already stored.
            if (menu.LocalId != 0)
            {
                Console.WriteLine("SaveItemAsync - update - 1");
                return await database.UpdateAsync(menu);
            }
            else
            {
                bool isExistd = await IsExisted(menu);
                if (isExistd)
                {
                    Console.WriteLine("SaveItemAsync - update - 2");
                    // The first stored row with the same ServerId gives its LocalId; for example,
                    // ServerId 5 stored as LocalId 2 sets menu.LocalId to 2 before the update.
                    menu.LocalId = (await database.Table<MenuModel>().Where(i => i.ServerId == menu.ServerId).FirstAsync()).LocalId;
                    return await database.UpdateAsync(menu);
                }
                else
                {
                    Console.WriteLine("SaveItemAsync - insert");
                    return await database.InsertAsync(menu);
                }

            }


        }

        /// <summary>
        /// Only ServerId is compared; the menu's other fields are ignored.
        /// </summary>
        public async Task<bool> IsExisted(MenuModel menu)
        {
            Console.WriteLine("IsExisted");
            var item = await database.Table<MenuModel>().Where(i => i.ServerId == menu.ServerId).FirstOrDefaultAsync();
            Console.WriteLine(" check if isExisted item");
            if (item != null)
            {
                Console.WriteLine("item.Result.LocalId: " + item.LocalId);
            }
            return item != null;
        }
    }
}
