/*
 * Refit declares the remote endpoints: menu list, stories for a type, and posting a like as a
 * URL-encoded form body.
 */
using ComedyStory.Models;
using Refit;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace ComedyStory.Apis
{
    public interface IWelmetorApis
    {
        [Get("/Welcome/getmenu")]
        Task<ObservableCollection<MenuModel>> GetMenus();

        /// <summary>
        /// The typeId argument fills the type_id query parameter.
        /// </summary>
        [Get("/Welcome/getStoryByTypeId?type_id={typeId}")]
        Task<ObservableCollection<StoryModel>> GetStories(int typeId);

        [Post("/Welcome/inscreaseLikeNumber")]
        Task LikeStory([Body(BodySerializationMethod.UrlEncoded)]Dictionary<string, object> data);
    }
}
