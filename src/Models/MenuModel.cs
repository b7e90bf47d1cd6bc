/*
 * Describes one menu category that is read from the server's JSON and also stored as a SQLite row.
 * The JSON fields id and icon_url map onto ServerId and ShortIconUrl, while LocalId is a separate
 * auto-incremented key. IconUrl turns the stored icon path into the address the view loads.
 */
using Newtonsoft.Json;
using System;
using System.Security.Cryptography.X509Certificates;
using ComedyStory.Utils;
using SQLite;

namespace ComedyStory.Models
{
    public class MenuModel
    {
        [PrimaryKey, AutoIncrement]
        public int LocalId
        {
            get;
            set;
        }
        public String Name
        {
            set;
            get;
        }
        public String Description
        {
            get;
            set;
        }
        [JsonProperty(PropertyName = "icon_url")]
        public String ShortIconUrl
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

        public MenuModel()
        {
        }

        public MenuModel(int localId, int serverId, String name, String description, String iconUrl)
        {
            LocalId = localId;
            ServerId = serverId;
            Name = name;
            Description = description;
            ShortIconUrl = iconUrl;
        }

        /// <summary>
        /// The liked-stories entry, whose LocalId is LIKED_STORY_ID, returns its icon exactly as
        /// stored. Any other menu gets HOST and a slash in front, so "icons/a.png" becomes HOST +
        /// "/icons/a.png".
        /// </summary>
        public String IconUrl {
            get {
                if (LocalId == Constants.LIKED_STORY_ID)
                {
                    return ShortIconUrl;
                }
                return Constants.HOST + "/" + ShortIconUrl;
            }
        }
    }
}
