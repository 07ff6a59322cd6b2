// Stand-in for Xamarin.Essentials' MainThread: the served package throws off a device.
// One thread plays the app's main (UI) thread and runs what is posted to it, in order.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        static MainThread()
        {
            new Thread(() => { foreach (var action in queue.GetConsumingEnumerable()) action(); }) { IsBackground = true, Name = "main" }.Start();
        }

        public static void BeginInvokeOnMainThread(Action action) => queue.Add(action);
    }
}
