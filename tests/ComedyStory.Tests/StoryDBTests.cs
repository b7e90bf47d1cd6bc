/*
 * Checks the story store against a fresh database: the second argument of SaveItemAsync decides
 * whether read and like flags come from the caller or stay as stored, and the queries split
 * stories by read, unread and liked state, newest first.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ComedyStory.DB;
using ComedyStory.Models;
using Xunit;

// The app keeps static state (App.database, MessagingCenter), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ComedyStory.Tests
{
    public class StoryDBTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID-named file
        /// under the temp path and sees no rows from another.
        /// </summary>
        readonly StoryDB db = new AppDatabase(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db")).StoryDB;

        static StoryModel Story(int serverId, int typeId, int isRead = 0, int isLike = 0)
        {
            return new StoryModel { ServerId = serverId, TypeId = typeId, Title = "t" + serverId, Content = "c", IsRead = isRead, IsLike = isLike };
        }

        [Fact]
        public async Task ServerRefreshKeepsStoredFlagsAndLocalSaveTakesTheCallers()
        {
            await db.SaveItemAsync(Story(1, 5, isRead: 1, isLike: 1), true);

            var fromServer = Story(1, 5);
            fromServer.Title = "new title";
            // With false, the title is replaced but the stored read and like values of 1 are kept.
            await db.SaveItemAsync(fromServer, false);
            var stored = Assert.Single(await db.GetNewestStoriesAync(5));
            Assert.Equal(("new title", 1, 1), (stored.Title, stored.IsRead, stored.IsLike));

            await db.SaveItemAsync(Story(1, 5, isRead: 0, isLike: 0), true);
            stored = Assert.Single(await db.GetNewestStoriesAync(5));
            Assert.Equal((0, 0), (stored.IsRead, stored.IsLike));
        }

        [Fact]
        public async Task QueriesSplitReadUnreadLikedAndOrderNewestFirst()
        {
            await db.SaveItemAsync(Story(1, 5), false);
            await db.SaveItemAsync(Story(3, 5, isRead: 1), false);
            await db.SaveItemAsync(Story(2, 5, isLike: 1), false);
            // Type 6 keeps this story out of the type 5 queries, yet the liked query, which takes
            // no type, still returns it.
            await db.SaveItemAsync(Story(4, 6, isLike: 1), false);

            Assert.Equal(new[] { 1, 2 }, (await db.GetNotReadStoriesAync(5)).Select(s => s.ServerId).OrderBy(i => i));
            Assert.Equal(new[] { 3 }, (await db.GetReadStoriesAync(5)).Select(s => s.ServerId));
            Assert.Equal(new[] { 2, 4 }, (await db.GetLikeStoriesAync()).Select(s => s.ServerId).OrderBy(i => i));
            // Saved as 1, 3, 2 but expected as 3, 2, 1, so newest means highest ServerId, not
            // latest insert.
            Assert.Equal(new[] { 3, 2, 1 }, (await db.GetNewestStoriesAync(5)).Select(s => s.ServerId));
        }
    }
}
