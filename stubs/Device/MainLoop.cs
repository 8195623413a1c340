// Phone stand-in: the phone's main (UI) thread. One thread runs a work queue and timers; it is the
// SynchronizationContext of the app's async code, and it drives Xamarin.Forms' animation ticker.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using Xamarin.Forms.Internals;

namespace DeviceStub
{
    public sealed class MainLoop : SynchronizationContext, IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        readonly object gate = new object();
        readonly Queue<Action> queue = new Queue<Action>();
        readonly List<KeyValuePair<DateTime, Action>> timers = new List<KeyValuePair<DateTime, Action>>();
        readonly Thread thread;
        bool running;
        int httpInFlight;

        public MainLoop()
        {
            DiagnosticListener.AllListeners.Subscribe(this);
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        /// <summary>Exceptions that reached the main loop (an app crash on a real phone).</summary>
        public event Action<Exception> Crashed;

        public bool IsMainThread => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy() => this;

        public void Enqueue(Action action)
        {
            lock (gate)
            {
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        public void After(TimeSpan delay, Action action)
        {
            lock (gate)
            {
                timers.Add(new KeyValuePair<DateTime, Action>(DateTime.UtcNow + delay, action));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the action on the main thread and waits for it; its exception is thrown here.</summary>
        public void Invoke(Action action)
        {
            if (IsMainThread)
            {
                action();
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>True when no work is queued or running, no timer is due soon and no HTTP request is out.</summary>
        public bool IsIdle
        {
            get
            {
                lock (gate)
                {
                    DateTime soon = DateTime.UtcNow.AddMilliseconds(100);
                    return queue.Count == 0 && !running && httpInFlight == 0 && !timers.Exists(t => t.Key <= soon);
                }
            }
        }

        /// <summary>Waits until the loop has stayed idle for a moment, or the timeout passes.</summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            var clock = Stopwatch.StartNew();
            int quiet = 0;
            while (clock.Elapsed < timeout)
            {
                quiet = IsIdle ? quiet + 1 : 0;
                if (quiet >= 8)
                    return true;
                Thread.Sleep(15);
            }
            return false;
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action next = null;
                lock (gate)
                {
                    running = false;
                    while (next == null)
                    {
                        DateTime now = DateTime.UtcNow;
                        int due = timers.FindIndex(t => t.Key <= now);
                        if (queue.Count > 0)
                            next = queue.Dequeue();
                        else if (due >= 0)
                        {
                            next = timers[due].Value;
                            timers.RemoveAt(due);
                        }
                        else
                        {
                            int wait = timers.Count == 0 ? 1000 : (int)Math.Ceiling((Earliest() - now).TotalMilliseconds);
                            Monitor.Wait(gate, Math.Max(1, wait));
                        }
                    }
                    running = true;
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    // An exception from queued work goes to Crashed and the loop carries on with
                    // the next item, whereas an unhandled exception on a real phone's UI thread
                    // would end the app.
                    Crashed?.Invoke(e);
                }
            }
        }

        DateTime Earliest()
        {
            DateTime first = DateTime.MaxValue;
            foreach (var t in timers)
                if (t.Key < first)
                    first = t.Key;
            return first;
        }

        // HTTP requests in flight count as work: HttpClient reports them through its DiagnosticListener.
        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this);
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref httpInFlight);
            else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref httpInFlight);
        }

        void IObserver<DiagnosticListener>.OnCompleted() { }
        void IObserver<DiagnosticListener>.OnError(Exception error) { }
        void IObserver<KeyValuePair<string, object>>.OnCompleted() { }
        void IObserver<KeyValuePair<string, object>>.OnError(Exception error) { }
    }

    /// <summary>Xamarin.Forms' animation clock, ticking on the main loop about 60 times a second.</summary>
    sealed class LoopTicker : Ticker
    {
        readonly MainLoop loop;
        int generation;

        public LoopTicker(MainLoop loop)
        {
            this.loop = loop;
        }

        protected override void EnableTimer()
        {
            int mine = Interlocked.Increment(ref generation);
            // Each tick is scheduled a fixed 16 ms after the previous one has finished, not from
            // the display's refresh. So the rate drops below 60 a second when SendSignals takes
            // time.
            loop.After(TimeSpan.FromMilliseconds(16), () => Tick(mine));
        }

        protected override void DisableTimer() => Interlocked.Increment(ref generation);

        void Tick(int mine)
        {
            if (mine != generation)
                return;
            SendSignals();
            if (mine == generation)
                loop.After(TimeSpan.FromMilliseconds(16), () => Tick(mine));
        }
    }
}
