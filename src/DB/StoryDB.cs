/*
 * Queries and saves StoryModel rows on the shared SQLite connection, creating the table when
 * built. Lists are filtered by TypeId and read state, by a positive IsLike, or sorted by
 * descending ServerId. Saving is an upsert by LocalId or ServerId; for server data it keeps the
 * read and like state already stored.
 */
using ComedyStory.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ComedyStory.DB
{
    public class StoryDB
    {
        readonly SQLite.SQLiteAsyncConnection database;


        public StoryDB(SQLite.SQLiteAsyncConnection database)
        {
            this.database = database;
            // Blocks until the table exists, as in the menu helper.
            database.CreateTableAsync<StoryModel>().Wait();
        }


        public Task<List<StoryModel>> GetNotReadStoriesAync(int type)
        {
            // IsRead 0 means unread; any other value counts as read.
            return database.Table<StoryModel>().Where(i => i.IsRead == 0 && i.TypeId ==type).ToListAsync();
        }

        public Task<List<StoryModel>> GetReadStoriesAync(int type)
        {
            Console.WriteLine("GetReadStoriesAync");

            return database.Table<StoryModel>().Where(i => i.IsRead != 0 && i.TypeId == type).ToListAsync();
        }

        public Task<List<StoryModel>> GetLikeStoriesAync()
        {
            Console.WriteLine("GetReadStoriesAync");

            // Liked stories are returned across all types.
            return database.Table<StoryModel>().Where(i => i.IsLike >0).ToListAsync();
        }
        public Task<List<StoryModel>> GetNewestStoriesAync(int type)
        {
            // Returns every story of the type, read or not, with the highest ServerId first.
            return database.Table<StoryModel>().Where(i =>  i.TypeId == type).OrderByDescending(i=>i.ServerId).ToListAsync();
        }

        /// <summary>
        /// When localData is false, a story already stored under the same ServerId keeps its stored
        /// IsLike and IsRead instead of the incoming values.
        /// </summary>
        public async Task<int> SaveItemAsync(StoryModel story, bool localData)
        {
            int c;
            // A known LocalId is written as given, with no merge of stored flags.
            if (story.LocalId != 0)
            {

                c= await database.UpdateAsync(story);
            }
            else
            {
                var local =await GetStory(story);
                if (local!=null)
                {
                    story.LocalId = local.LocalId;
                    if (!localData)
                    {
                        story.IsLike = local.IsLike;
                        story.IsRead = local.IsRead;

                    }
                    c= await database.UpdateAsync(story);

                }
                else
                {
                    c= await database.InsertAsync(story);

                }

            }

            // c is the count that UpdateAsync or InsertAsync returned.
            return c;


        }

        public async Task<StoryModel> GetStory(StoryModel story)
        {

            // Yields null when no stored story has the same ServerId.
            return await database.Table<StoryModel>().Where(i => i.ServerId == story.ServerId).FirstOrDefaultAsync();
        }
    }
}
