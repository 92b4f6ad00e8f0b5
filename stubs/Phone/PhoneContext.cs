// Stand-in for the phone's UI thread: a queue of work run on whichever thread pumps it, and a
// count of the async void operations still pending, so the host knows when the app is idle.
using System;
using System.Collections.Generic;
using System.Threading;

namespace EvnoTor.Routes.Stubs.Phone
{
    public sealed class PhoneContext : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        int _pending;

        /// <summary>The thread pumping the queue right now (the phone's "main thread"), if any.</summary>
        public Thread Owner { get; internal set; }

        /// <summary>Async void operations started and not yet completed.</summary>
        public int Pending => Volatile.Read(ref _pending);

        public bool IsEmpty { get { lock (_queue) return _queue.Count == 0; } }

        public override SynchronizationContext CreateCopy() => this;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_queue) { _queue.Enqueue((d, state)); Monitor.PulseAll(_queue); }
        }

        public void Post(Action action) => Post(_ => action(), null);

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Owner) { d(state); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
            }
            if (error != null) throw error;
        }

        public override void OperationStarted() => Interlocked.Increment(ref _pending);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _pending);
            lock (_queue) Monitor.PulseAll(_queue);
        }

        internal bool TryTake(out (SendOrPostCallback Callback, object State) item)
        {
            lock (_queue) return _queue.TryDequeue(out item);
        }

        /// <summary>Waits until work is posted, an operation completes or the time passes.</summary>
        internal void Wait(TimeSpan time)
        {
            lock (_queue) if (_queue.Count == 0 && time > TimeSpan.Zero) Monitor.Wait(_queue, time);
        }
    }
}
