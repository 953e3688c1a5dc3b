// Stands in for the phone's main (UI) thread: one dedicated thread that runs posted work in order,
// with a SynchronizationContext so awaits on it come back to it.
using System.Collections.Concurrent;

namespace MobileTime.Phone
{
    sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Work, object State)> queue = new();
        readonly ConcurrentQueue<Exception> errors = new();
        readonly Thread thread;
        int busy, pendingOperations;
        long lastActivity = Environment.TickCount64;

        /// <summary>Runs on the UI thread after every work item (the page shown may have changed).</summary>
        public Action AfterWork;

        public UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "Phone UI thread" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Exchange(ref lastActivity, Environment.TickCount64);
            queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });

        public override SynchronizationContext CreateCopy() => this;

        // Called by async void methods (event handlers, commands): while any runs, the phone is not idle.
        public override void OperationStarted() => Interlocked.Increment(ref pendingOperations);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref pendingOperations);
            Interlocked.Exchange(ref lastActivity, Environment.TickCount64);
        }

        /// <summary>Runs work on the UI thread and waits for its result; its exception is rethrown here.</summary>
        public T Invoke<T>(Func<T> work)
        {
            if (IsCurrent)
                return work();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ =>
            {
                try { done.SetResult(work()); }
                catch (Exception ex) { done.SetException(ex); }
            }, null);
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits until the UI thread has nothing queued, runs nothing and no async handler is pending,
        /// for a short quiet spell (work started with Task.Run may still post back). An async handler
        /// that stays pending with nothing happening for 3 s counts as background work.
        /// Then rethrows what crashed on the UI thread meanwhile.
        /// </summary>
        public void WaitIdle(TimeSpan timeout)
        {
            var end = Environment.TickCount64 + (long)timeout.TotalMilliseconds;
            while (Environment.TickCount64 < end)
            {
                long quiet = Environment.TickCount64 - Interlocked.Read(ref lastActivity);
                bool empty = queue.Count == 0 && Volatile.Read(ref busy) == 0;
                if (empty && ((Volatile.Read(ref pendingOperations) <= 0 && quiet >= 150) || quiet >= 3000))
                    break;
                Thread.Sleep(10);
            }
            var crashed = new List<Exception>();
            while (errors.TryDequeue(out var ex))
                crashed.Add(ex);
            if (crashed.Count > 0)
                throw new AggregateException("The app threw on the UI thread", crashed);
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (work, state) in queue.GetConsumingEnumerable())
            {
                Volatile.Write(ref busy, 1);
                try
                {
                    work(state);
                    AfterWork?.Invoke();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("CRASH on the UI thread: " + ex);
                    errors.Enqueue(ex);
                }
                Interlocked.Exchange(ref lastActivity, Environment.TickCount64);
                Volatile.Write(ref busy, 0);
            }
        }
    }
}
