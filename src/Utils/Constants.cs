using System;

namespace ComedyStory.Utils
{
    public class Constants
    {
        /// <summary>
        /// The web API, from the environment variable COMEDYSTORY_HOST when it is set.
        /// </summary>
        public static readonly String HOST = Environment.GetEnvironmentVariable("COMEDYSTORY_HOST") ?? "https://stories.example/develop";
        /// <summary>
        /// Used as the LocalId of the liked menu, so it must not clash with the ids of cached
        /// menus.
        /// </summary>
        public const int LIKED_STORY_ID = 11111117;
        /// <summary>
        /// Story TypeId values that pick the layout on the detail page.
        /// </summary>
        public const int SENTENCE_ID = 12;
        public const int IMAGE_ID = 13;
        public const String REFRESH_STORY_LIST_KEY = "REFRESH_STORY_LIST_KEY";
    }
}
