// Stand-in for the phone's UI thread: one thread runs everything posted to it in turn, and the
// app's awaits come back to it, as on a phone.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace PhoneHost
{
    class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback, object)> queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread thread;

        public MainThread()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback callback, object state) => queue.Add((callback, state));

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception e)
                {
                    // A phone would end the app here; the stand-in reports it and goes on.
                    Console.Error.WriteLine("Unhandled on the main thread: " + e);
                }
            }
        }
    }
}
