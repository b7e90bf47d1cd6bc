/*
 * Backs the single-story page. Setting StoryModel builds the HTML for the web view, re-announces
 * every derived display property and marks the story as read. Index and Count place the story
 * within its list and drive the previous and next buttons. Liking or reading a story saves it to
 * the database and broadcasts REFRESH_STORY_LIST_KEY, which the list view models subscribe to.
 */
using System;
using System.Collections.Generic;
using Refit;
using Xamarin.Forms;
using ComedyStory.Models;
using ComedyStory.Apis;
using ComedyStory.Utils;
using System.Net.Http;

namespace ComedyStory.ViewModels
{
    public class StoryDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Position of the shown story in its list. It is zero-based, as NextBtnVisible and
        /// PreviousBtnVisible treat it.
        /// </summary>
        private int index;

        private int count;

        private MenuModel menu;

        private HtmlWebViewSource htmlSource;

        private StoryModel storyModel;

        public StoryDetailViewModel()
        {
        }


        public StoryModel StoryModel
        {
            set
            {
                // Setting null is allowed here; no story is then marked read.
                storyModel = value;
                if (storyModel != null)
                {
                    HtmlWebViewSource htmlContent = new HtmlWebViewSource();
                    String content = storyModel.Content;
                    // Seven line breaks are inserted before the closing body tag, so the page ends
                    // with blank space. Content without "</body>" passes through unchanged.
                    content = content.Replace("</body>", "<br><br><br><br><br><br><br></body>");
                    htmlContent.Html = content;
                    Console.WriteLine("content: " + content);
                    HtmlSource = htmlContent;
                }
                // The derived properties read storyModel directly, so each one is announced here
                // for its bindings to re-read it.
                OnPropertyChanged("StoryModel");
                OnPropertyChanged("IsFirst");
                OnPropertyChanged("IsLast");
                OnPropertyChanged("Title");
                OnPropertyChanged("LikeImage");
                OnPropertyChanged("IsImageVisible");
                OnPropertyChanged("IsWebViewVisible");
                OnPropertyChanged("IsShareVisible");
                OnPropertyChanged("ImageUrl");
                OnPropertyChanged("IsLabelVisible");
                OnPropertyChanged("NextBtnVisible");
                OnPropertyChanged("PreviousBtnVisible");
                OnPropertyChanged("NextImage");
                OnPropertyChanged("PreviousBtnVisible");
                // Runs after the notifications, so the page is updated before the story is saved
                // as read and the list views are told to refresh.
                if (storyModel != null)
                {
                    MarkReadStory(value);
                }
            }
            get
            {
                return storyModel;
            }
        }

        public HtmlWebViewSource HtmlSource
        {
            get { return htmlSource; }
            set
            {
                htmlSource = value;
                OnPropertyChanged("HtmlSource");
                Console.WriteLine("HtmlSource: " + value);
                Console.WriteLine("htmlSource changed");
            }
        }

        public String Title
        {
            get
            {
                if (storyModel != null)
                {
                    return storyModel.Title;
                }
                return "";
            }
        }

        /// <summary>
        /// Gives false when no story is set, as do IsLabelVisible and IsShareVisible below.
        /// </summary>
        public bool IsImageVisible
        {
            get { return storyModel != null && storyModel.TypeId == Constants.IMAGE_ID; }
        }

        public bool IsLabelVisible
        {
            get { return storyModel != null && storyModel.TypeId == Constants.SENTENCE_ID; }
        }

        /// <summary>
        /// Returns an empty string when no story is set; otherwise the story's HOST-based address.
        /// </summary>
        public String ImageUrl
        {
            get { 
                if (storyModel != null) {
                    return storyModel.ImageUrl;
                }
                return "";
            }
        }

        public bool IsShareVisible
        {
            get { return storyModel != null && (storyModel.TypeId == Constants.IMAGE_ID || storyModel.TypeId == Constants.SENTENCE_ID); }
        }

        /// <summary>
        /// True for every type except image and sentence, and also when no story is set, because
        /// IsShareVisible is then false.
        /// </summary>
        public bool IsWebViewVisible
        {
            get { return !IsShareVisible; }
        }

        /// <summary>
        /// NextBtnVisible and PreviousBtnVisible depend on both Index and Count, so either setter
        /// re-announces them along with their images.
        /// </summary>
        public int Index
        {
            set {
                index = value;
                OnPropertyChanged("PreviousBtnVisible");
                OnPropertyChanged("NextImage");
                OnPropertyChanged("NextBtnVisible");
                OnPropertyChanged("PreviousImage");
            }
            get {
                return index;
            }
        }
        public int Count
        {
            set {
                count = value;
                OnPropertyChanged("PreviousBtnVisible");
                OnPropertyChanged("NextImage");
                OnPropertyChanged("NextBtnVisible");
                OnPropertyChanged("PreviousImage");
            }
            get {
                return count;
            }
        }

        /// <summary>
        /// With Count 5, Index 3 shows Next and Index 4 hides it. With Count 0 and Index 0 the
        /// check is 0 &lt; -1, so the button stays hidden.
        /// </summary>
        public bool NextBtnVisible
        {
            get
            {
                return index < count - 1;
            }
        }

        public bool PreviousBtnVisible
        {
            get
            {
                return index > 0;
            }
        }

        public String LikeImage
        {
            get {
                if (storyModel != null && storyModel.IsLike > 0)
                {
                    return "selected_heart.png";
                }
                return "unselected_heart.png";
            }
        }

        /// <summary>
        /// Returns an empty string rather than null when there is no previous story, so the bound
        /// image shows nothing.
        /// </summary>
        public String PreviousImage
        {
            get {
                if (PreviousBtnVisible) {
                    return "previous_btn.png";
                }
                return "";
            }
        }

        public String NextImage
        {
            get
            {
                if (NextBtnVisible)
                {
                    return "next_btn.png";
                }
                return "";
            }
        }

        /// <summary>
        /// Needs a story to be set, since storyModel is used without a null check. Toggles IsLike
        /// and LikeNumber together, so 0 and 7 become 1 and 8. It then saves the story, sends the
        /// like to the server only when the story ends up liked, and broadcasts the refresh message
        /// so the lists pick up the change.
        /// </summary>
        public void LikeStory()
        {
            if (storyModel.IsLike > 0)
            {
                storyModel.IsLike = 0;
                storyModel.LikeNumber -= 1;
            }
            else
            {
                storyModel.IsLike = 1;
                storyModel.LikeNumber += 1;
            }
            OnPropertyChanged("LikeImage");
            App.AppDatabase.StoryDB.SaveItemAsync(storyModel, true);
            if (storyModel.IsLike > 0)
            {
                likeStory(storyModel.ServerId);
            }
            MessagingCenter.Send(this, Constants.REFRESH_STORY_LIST_KEY);
        }

        /// <summary>
        /// Builds a Refit client on HOST with a 10-second timeout and Newtonsoft serialization,
        /// then sends {"story_id": id}. The returned task is not awaited. Exceptions while building
        /// the client or starting the call are discarded.
        /// </summary>
        private void likeStory(int serverStoryId)
        {
            try
            {
                IWelmetorApis welmetorApi = RestService.For<IWelmetorApis>(new HttpClient()
                {
                    BaseAddress = new Uri(Constants.HOST),
                    Timeout = TimeSpan.FromSeconds(10)
                }, new RefitSettings(new NewtonsoftJsonContentSerializer()));
                Dictionary<string, object> storyIdDictionary = new Dictionary<string, object>();
                storyIdDictionary.Add("story_id", serverStoryId);
                welmetorApi.LikeStory(storyIdDictionary);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Sets IsRead to 1 on the given object, saves it and broadcasts REFRESH_STORY_LIST_KEY.
        /// StoryListViewModel, ImageStoryViewModel and SentenceStoryViewModel only flag a later
        /// reload on that message, while LikeStoriesViewModel reloads at once.
        /// </summary>
        public void MarkReadStory(StoryModel story)
        {
            story.IsRead = 1;
            App.AppDatabase.StoryDB.SaveItemAsync(story, true);
            MessagingCenter.Send(this, Constants.REFRESH_STORY_LIST_KEY);
        }
    }
}
