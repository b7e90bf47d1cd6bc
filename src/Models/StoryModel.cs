/*
 * Holds one story as received from the server's JSON and cached in SQLite. IsRead and IsLike are
 * integer flags, and any value above zero counts as set. The computed properties turn TypeId and
 * IsLike into what a list row shows: the heart image, the image address, and whether the image,
 * the share button or the web view is visible.
 */
using Newtonsoft.Json;
using System;
using SQLite;
using ComedyStory.Utils;

namespace ComedyStory.Models
{
    public class StoryModel
    {
        [PrimaryKey, AutoIncrement]
        public int LocalId
        {
            get;
            set;
        }
        public String Title
        {
            get;
            set;
        }
        public String Content
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "like_number")]
        public int LikeNumber
        {
            get;
            set;
        }
        public int IsRead
        {
            get;
            set;
        }

        public int IsLike
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "type_id")]
        public int TypeId
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "id")]
        public int ServerId
        {
            get;
            set;
        }

        /// <summary>
        /// IsLike 1 gives the filled heart and 0 the empty one; the like toggles in the view models
        /// only ever write 0 or 1.
        /// </summary>
        public String LikeImage
        {
            get {
                if (IsLike > 0)
                {
                    return "selected_heart.png";
                }
                return "unselected_heart.png";
            }
        }

        public StoryModel()
        {
        }

        /// <summary>
        /// Content is used as the path after HOST, so an image story whose Content is "a.jpg"
        /// yields HOST + "/a.jpg".
        /// </summary>
        public String ImageUrl
        {
            get
            {
                return Constants.HOST + "/" + Content;
            }
        }

        public bool IsImageVisible
        {
            get { return TypeId == Constants.IMAGE_ID; }
        }

        public bool IsShareVisible
        {
            get { return TypeId == Constants.IMAGE_ID || TypeId == Constants.SENTENCE_ID; }
        }

        /// <summary>
        /// True for every type other than IMAGE_ID, so a sentence story shows both the web view and
        /// the share button.
        /// </summary>
        public bool IsWebViewVisible
        {
            get { return !IsImageVisible; }
        }
    }
}
