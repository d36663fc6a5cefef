// Stand-in device: not part of the Android API. The app's one UI thread (a single-threaded
// SynchronizationContext the device pumps) and the wait until the app is idle after each input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Android.StandIn
{
    public static partial class Device
    {
        sealed class UiSynchronizationContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => Device.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Invoke(() => { d(state); return 0; });
            public override void OperationStarted() => Interlocked.Increment(ref operations);
            public override void OperationCompleted() => Interlocked.Decrement(ref operations);
            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread uiThread;
        static int operations, busy, timerBaseline;
        static long executed;

        /// <summary>The UI thread's context (async-void operations on it are counted for idleness).</summary>
        public static SynchronizationContext UiContext { get; } = new UiSynchronizationContext();
        public static bool IsOnUiThread => Thread.CurrentThread == uiThread;

        static void EnsureUiThread()
        {
            lock (queue)
            {
                if (uiThread != null) return;
                timerBaseline = (int)Timer.ActiveCount;
                uiThread = new Thread(() =>
                {
                    SynchronizationContext.SetSynchronizationContext(UiContext);
                    foreach (var work in queue.GetConsumingEnumerable())
                    {
                        Volatile.Write(ref busy, 1);
                        Guard(work);
                        Interlocked.Increment(ref executed);
                        Volatile.Write(ref busy, 0);
                    }
                }) { IsBackground = true, Name = "UI thread (stand-in device)" };
                uiThread.Start();
            }
        }

        /// <summary>Queues work on the UI thread (as Handler.Post).</summary>
        public static void Post(Action action) { EnsureUiThread(); queue.Add(action); }

        /// <summary>Runs now when on the UI thread, else queues it.</summary>
        public static void RunOnUiThread(Action action) { if (IsOnUiThread) action(); else Post(action); }

        /// <summary>Runs the function on the UI thread and waits for its result (not for idleness).</summary>
        public static T Invoke<T>(Func<T> function)
        {
            if (IsOnUiThread) return function();
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() => { try { done.SetResult(function()); } catch (Exception e) { done.SetException(e); } });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>One input: runs it on the UI thread, then waits until the app is idle. An exception the app
        /// lets through is recorded in Errors (a crash); a DeviceInputException (bad input) is thrown here.</summary>
        public static void Run(Action input)
        {
            if (IsOnUiThread) throw new InvalidOperationException("Device.Run is for the device's user, not for the UI thread");
            Exception bad = null;
            Post(() => { try { input(); } catch (DeviceInputException e) { bad = e; } });
            WaitIdle();
            if (bad != null) throw bad;
        }

        /// <summary>Waits until the UI queue is empty, no async-void operation of the UI context is running
        /// (beyond one for each open dialog with buttons, which may await the user's answer), no thread-pool
        /// work is queued or finishing and no timer (Task.Delay) is pending beyond the baseline, all for a
        /// short while; at most timeoutMs. A timer left pending for 5 s, with nothing else going on at
        /// their end, counts as part of the baseline from then on (thread-pool work outside the app, such
        /// as the test host's polling, may run during them).</summary>
        public static bool WaitIdle(int timeoutMs = 15000)
        {
            if (IsOnUiThread) throw new InvalidOperationException("WaitIdle on the UI thread would never end");
            var total = Stopwatch.StartNew();
            var quietFor = Stopwatch.StartNew();
            var timersSteady = Stopwatch.StartNew();
            long lastExecuted = -1, lastCompleted = -1, lastTimers = -1;
            while (true)
            {
                long exec = Interlocked.Read(ref executed), completed = ThreadPool.CompletedWorkItemCount, timers = Timer.ActiveCount;
                bool calm = queue.Count == 0 && Volatile.Read(ref busy) == 0 && Volatile.Read(ref operations) <= AnswerableDialogs
                    && ThreadPool.PendingWorkItemCount == 0 && exec == lastExecuted && completed == lastCompleted;
                if (timers != lastTimers) timersSteady.Restart();
                if (!calm) quietFor.Restart();
                lastExecuted = exec; lastCompleted = completed; lastTimers = timers;
                if (calm && timers > timerBaseline && timersSteady.ElapsedMilliseconds >= 5000) timerBaseline = (int)timers;
                if (calm && timers <= timerBaseline && quietFor.ElapsedMilliseconds >= 40)
                {
                    if (timers < timerBaseline) timerBaseline = (int)timers;
                    return true;
                }
                if (total.ElapsedMilliseconds > timeoutMs)
                {
                    Console.Error.WriteLine("device: the app is still busy after " + timeoutMs / 1000 + " s; going on (queued " + queue.Count + ", awaited " + operations
                        + ", thread-pool work " + ThreadPool.PendingWorkItemCount + ", timers " + timers + " over " + timerBaseline + ")");
                    return false;
                }
                Thread.Sleep(5);
            }
        }

        static int AnswerableDialogs { get { lock (Dialogs) return Dialogs.Count(d => d.Buttons.Count > 0); } }

        /// <summary>Runs app code; an exception it lets through is a crash: recorded in Errors and told on standard error.</summary>
        static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while ((e is TargetInvocationException || e is AggregateException) && e.InnerException != null) e = e.InnerException;
                lock (Errors) Errors.Add(e);
                Console.Error.WriteLine("FATAL EXCEPTION on the UI thread (Android would end the app here; the device goes on): " + e);
            }
        }
    }
}
