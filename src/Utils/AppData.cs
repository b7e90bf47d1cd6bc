/*
 * Supplies the fixed liked-stories menu entry that MenuViewModel appends after the stored menus.
 */
using ComedyStory.Models;

namespace ComedyStory.Utils
{
    public class AppData
    {
        public AppData()
        {
        }

        public static MenuModel GetLikedMenuItem()
        {
            return new MenuModel(Constants.LIKED_STORY_ID, 0, "Truyện Yêu Thích", "", "icon_liked_menu");
        }
    }
}
