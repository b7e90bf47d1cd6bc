// Stand-in for the app's web API (Constants.HOST), which can't be had here: the three calls of
// ComedyStory.Apis.IWelmetorApis, under any path prefix, answered from the categories and stories
// of a JSON file.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

namespace StoryServer
{
    public class Server : IDisposable
    {
        /// <summary>
        /// The data file beside the server.
        /// </summary>
        public static readonly string DataFile = Path.Combine(AppContext.BaseDirectory, "stories.json");

        readonly HttpListener listener = new HttpListener();

        /// <summary>
        /// Each category has id, name, description and icon_url.
        /// </summary>
        public JsonArray Categories { get; }

        /// <summary>
        /// Each story has id, title, content, like_number and type_id (the id of its category).
        /// </summary>
        public JsonArray Stories { get; }

        public Server(int port, string dataFile)
        {
            var data = JsonNode.Parse(File.ReadAllText(dataFile));
            Categories = data["categories"].AsArray();
            Stories = data["stories"].AsArray();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await listener.GetContextAsync();
                }
                catch (Exception) when (!listener.IsListening)
                {
                    return;
                }
                Answer(context);
            }
        }

        void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            JsonNode answer = null;
            lock (this)
            {
                if (path.EndsWith("/Welcome/getmenu"))
                {
                    answer = Categories;
                }
                else if (path.EndsWith("/Welcome/getStoryByTypeId") && int.TryParse(request.QueryString["type_id"], out var typeId))
                {
                    answer = new JsonArray(Stories.Where(story => (int)story["type_id"] == typeId).Select(story => story.DeepClone()).ToArray());
                }
                else if (path.EndsWith("/Welcome/inscreaseLikeNumber") && request.HttpMethod == "POST")
                {
                    var form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
                    answer = Stories.FirstOrDefault(story => story["id"].ToString() == form["story_id"]);
                    if (answer != null)
                    {
                        answer["like_number"] = (int)answer["like_number"] + 1;
                    }
                }
                var body = Encoding.UTF8.GetBytes(answer?.ToJsonString() ?? "{}");
                context.Response.StatusCode = answer == null ? 404 : 200;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.OutputStream.Write(body);
            }
            context.Response.Close();
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
