// Stand-in for the phone: the UI thread's message loop (Android's Looper), with its SynchronizationContext.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace SymeVex.Platform
{
    // A single-threaded loop on the thread that runs it; Post enqueues.
    // It counts the async-void operations started on it and, process-wide, the HTTP requests in flight,
    // so that the screen can tell when the app has nothing left to do.
    public sealed class UiLoop : SynchronizationContext
    {
        private readonly object gate = new object();
        private readonly Queue<(SendOrPostCallback Callback, object State)> queue = new Queue<(SendOrPostCallback, object)>();
        private int pendingOperations;
        private long lastActivity = Environment.TickCount64;

        public UiLoop()
        {
            HttpWatch.Changed += Touch;
        }

        // Called with any exception thrown by a posted callback (the loop goes on).
        public Action<Exception> Error { get; set; }

        public int PendingOperations => Volatile.Read(ref pendingOperations);

        public bool QueueEmpty
        {
            get { lock (gate) return queue.Count == 0; }
        }

        // Milliseconds since anything happened: a post, a callback run, an operation or HTTP request started or ended.
        public long QuietFor => Environment.TickCount64 - Interlocked.Read(ref lastActivity);

        public void Touch()
        {
            Interlocked.Exchange(ref lastActivity, Environment.TickCount64);
            lock (gate) Monitor.PulseAll(gate);
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate)
            {
                queue.Enqueue((d, state));
                Interlocked.Exchange(ref lastActivity, Environment.TickCount64);
                Monitor.PulseAll(gate);
            }
        }

        public override void OperationStarted()
        {
            Interlocked.Increment(ref pendingOperations);
            Touch();
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref pendingOperations);
            Touch();
        }

        // Runs the next posted callback, waiting up to timeoutMs for one. True if one ran.
        public bool RunOne(int timeoutMs)
        {
            (SendOrPostCallback Callback, object State) item;
            lock (gate)
            {
                if (queue.Count == 0) Monitor.Wait(gate, timeoutMs);
                if (queue.Count == 0) return false;
                item = queue.Dequeue();
            }
            try
            {
                item.Callback(item.State);
            }
            catch (Exception e)
            {
                Error?.Invoke(e);
            }
            Touch();
            return true;
        }

        public void Detach()
        {
            HttpWatch.Changed -= Touch;
        }
    }

    // Counts the HTTP requests in flight in this process (HttpClient's diagnostic events).
    public static class HttpWatch
    {
        private static int inFlight;
        private static bool subscribed;

        public static event Action Changed;

        public static int InFlight => Math.Max(0, Volatile.Read(ref inFlight));

        public static void Subscribe()
        {
            if (subscribed) return;
            subscribed = true;
            DiagnosticListener.AllListeners.Subscribe(new ListenerObserver());
        }

        private sealed class ListenerObserver : IObserver<DiagnosticListener>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(new EventObserver());
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        private sealed class EventObserver : IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                {
                    Interlocked.Increment(ref inFlight);
                    Changed?.Invoke();
                }
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                {
                    Interlocked.Decrement(ref inFlight);
                    Changed?.Invoke();
                }
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}
