// Stand-in for the app's web API: serves stories.json on 127.0.0.1, port from the argument
// (default 5080), until the process is ended.
using System;
using System.Threading;

namespace StoryServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            using var server = new Server(port, Server.DataFile);
            Console.WriteLine("Story server on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
