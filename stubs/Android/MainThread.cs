// Stand-in for Android's main (UI) thread and its Looper: one thread that runs posted work in
// order. Device.BeginInvokeOnMainThread, timers and the app's async continuations come back to it;
// the phone and the tests use it to act on the app and to wait until the app has settled.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Stubs
{
    public static class MainThread
    {
        static readonly object Gate = new object();
        static readonly Queue<Action> Work = new Queue<Action>();
        static readonly LooperContext Context = new LooperContext();
        static readonly Thread Looper;
        static bool running;
        static int pendingOperations;
        static DateTime lastActivity = DateTime.UtcNow;

        static MainThread()
        {
            Looper = new Thread(Loop) { IsBackground = true, Name = "main" };
            Looper.Start();
        }

        /// <summary>Exceptions that escape work on the main thread (on a phone the app would crash).</summary>
        public static event Action<Exception> UnhandledException;

        public static bool IsMainThread => Thread.CurrentThread == Looper;

        /// <summary>The main thread's SynchronizationContext.</summary>
        public static SynchronizationContext SynchronizationContext => Context;

        /// <summary>Queues work to run on the main thread after what is already queued.</summary>
        public static void Post(Action action)
        {
            lock (Gate)
            {
                Work.Enqueue(action);
                lastActivity = DateTime.UtcNow;
                Monitor.PulseAll(Gate);
            }
        }

        /// <summary>Runs work on the main thread and waits for it (inline when already there).</summary>
        public static T Invoke<T>(Func<T> func)
        {
            if (IsMainThread)
            {
                return func();
            }

            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>Starts async work on the main thread; the task ends when that work does.</summary>
        public static Task RunAsync(Func<Task> func)
        {
            var done = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try
                {
                    await func();
                    done.SetResult(null);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        /// <summary>
        /// Waits until nothing has run on the main thread for <paramref name="settle"/> and no async
        /// void method started there (a command, an event handler) is still running. Such methods
        /// may wait on the user: <paramref name="waitingOnUser"/> says when (e.g. an alert is up),
        /// and past <paramref name="timeout"/> they are no longer waited for. Returns false when
        /// the app did not settle in time (at most twice the timeout when it stays busy). Call it from
        /// another thread; <paramref name="waitingOnUser"/> runs on the caller's thread.
        /// </summary>
        public static bool WaitIdle(TimeSpan settle, TimeSpan timeout, Func<bool> waitingOnUser = null)
        {
            DateTime start = DateTime.UtcNow;
            while (true)
            {
                bool quiet;
                bool pending;
                lock (Gate)
                {
                    quiet = Work.Count == 0 && !running && DateTime.UtcNow - lastActivity >= settle;
                    pending = pendingOperations > 0;
                }

                TimeSpan elapsed = DateTime.UtcNow - start;
                if (quiet && (!pending || (waitingOnUser?.Invoke() ?? false)))
                {
                    return true;
                }

                if ((quiet && elapsed >= timeout) || elapsed >= timeout + timeout)
                {
                    return false;
                }

                Thread.Sleep(20);
            }
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action action;
                lock (Gate)
                {
                    while (Work.Count == 0)
                    {
                        Monitor.Wait(Gate);
                    }

                    action = Work.Dequeue();
                    running = true;
                }

                try
                {
                    action();
                }
                catch (Exception e)
                {
                    if (UnhandledException != null)
                    {
                        UnhandledException(e);
                    }
                    else
                    {
                        Console.Error.WriteLine("Unhandled exception on the main thread: " + e);
                    }
                }
                finally
                {
                    lock (Gate)
                    {
                        running = false;
                        lastActivity = DateTime.UtcNow;
                    }
                }
            }
        }

        sealed class LooperContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainThread.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;

            public override void OperationStarted()
            {
                lock (Gate)
                {
                    pendingOperations++;
                }
            }

            public override void OperationCompleted()
            {
                lock (Gate)
                {
                    pendingOperations--;
                    lastActivity = DateTime.UtcNow;
                }
            }
        }
    }
}
