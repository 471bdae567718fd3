// Stands in for the Windows Phone platform: the one UI thread's Dispatcher and DispatcherTimer.
// Whoever runs the UI loop (the phone host, a test) pumps it with Run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher Current = new Dispatcher();
        readonly Queue<Action> queue = new Queue<Action>();
        internal readonly List<DispatcherTimer> Timers = new List<DispatcherTimer>();

        public void BeginInvoke(Action action)
        {
            lock (queue)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(queue);
            }
        }

        // Runs queued work and due timer ticks on the calling thread; returns once nothing is queued
        // and either the time is up or done() says so.
        public void Run(Func<bool> done, TimeSpan time)
        {
            DateTime end = DateTime.UtcNow + time;
            while (true)
            {
                Action next = null;
                lock (queue)
                    if (queue.Count > 0)
                        next = queue.Dequeue();
                if (next == null)
                {
                    if (done() || DateTime.UtcNow >= end)
                        return;
                    DispatcherTimer timer = Timers.OrderBy(t => t.Due).FirstOrDefault();
                    if (timer != null && timer.Due <= DateTime.UtcNow)
                        next = timer.Fire;
                    else
                    {
                        DateTime wake = timer != null && timer.Due < end ? timer.Due : end;
                        lock (queue)
                            if (queue.Count == 0)
                                Monitor.Wait(queue, TimeSpan.FromMilliseconds(Math.Clamp((wake - DateTime.UtcNow).TotalMilliseconds, 0, 100)));
                        continue;
                    }
                }
                next();
            }
        }

        internal void Reset()
        {
            lock (queue)
                queue.Clear();
            Timers.Clear();
        }
    }

    public class DispatcherTimer
    {
        internal DateTime Due;

        public TimeSpan Interval { get; set; }
        public bool IsEnabled { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            Due = DateTime.UtcNow + Interval;
            if (!IsEnabled)
                Dispatcher.Current.Timers.Add(this);
            IsEnabled = true;
        }

        public void Stop()
        {
            IsEnabled = false;
            Dispatcher.Current.Timers.Remove(this);
        }

        internal void Fire()
        {
            Due = DateTime.UtcNow + Interval;
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
