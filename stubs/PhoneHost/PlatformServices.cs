// Stand-in for the phone's Xamarin.Forms platform: the services that Xamarin.Forms asks of a
// platform, plainly, as far as the app's pages need them. Nothing is drawn.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    class PlatformServices : IPlatformServices
    {
        readonly MainThread mainThread;
        readonly IsolatedStorage store;

        public PlatformServices(MainThread mainThread, string storeFolder)
        {
            this.mainThread = mainThread;
            store = new IsolatedStorage(storeFolder);
        }

        public bool IsInvokeRequired => !mainThread.IsCurrent;

        public string RuntimePlatform => "PhoneHost";

        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;

        public void BeginInvokeOnMainThread(Action action) => mainThread.Post(_ => action(), null);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(input)));

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

        public IIsolatedStorageFile GetUserStoreForApplication() => store;

        // Nothing is measured or drawn here: every view has no size, every named font size is one
        // plain size and no colour has a name; there are no timers or animations.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;

        public Color GetNamedColor(string name) => Color.Default;

        public Ticker CreateTicker() => throw new NotSupportedException("No animations on the stand-in phone.");

        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException("No timers on the stand-in phone.");

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("No image downloads on the stand-in phone.");

        public void OpenUriAction(Uri uri) => throw new NotSupportedException("No browser on the stand-in phone.");

        public void QuitApplication() => throw new NotSupportedException("Quit by ending the process.");
    }

    /// <summary>
    /// The resources the system gives every application; the stand-in phone has none of its own.
    /// </summary>
    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// The application's own storage (UriImageSource keeps its image cache there), over a folder.
    /// </summary>
    class IsolatedStorage : IIsolatedStorageFile
    {
        readonly string root;

        public IsolatedStorage(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
