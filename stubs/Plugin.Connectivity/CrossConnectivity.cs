// Stand-in for the Plugin.Connectivity package (not served here): only the members the app
// calls, CrossConnectivity.Current.IsConnected.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new Connectivity();
    }

    public class Connectivity
    {
        bool? isConnected;

        /// <summary>
        /// Whether this machine has a network up; a test may set it to take the offline branch.
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected ?? NetworkInterface.GetIsNetworkAvailable(); }
            set { isConnected = value; }
        }
    }
}
